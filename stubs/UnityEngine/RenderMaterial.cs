// Stand-in for UnityEngine.Material, Shader, RenderSettings and Gizmos (engine replacement: material state only, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Shader m_Shader;
		Color m_Color = Color.white;
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		public Material(Shader shader) { m_Shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			m_Shader = source.m_Shader;
			m_Color = source.m_Color;
			m_Floats = new Dictionary<string, float>(source.m_Floats);
		}

		public Shader shader { get { return m_Shader; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }

		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float v; return m_Floats.TryGetValue(propertyName, out v) ? v : 0f; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		/// <summary>Returns the (shared) shader object of that name; every name exists, since no shader is compiled here.</summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s) || s == null)
			{
				s = new Shader { name = name };
				found[name] = s;
			}
			return s;
		}
	}

	public sealed class RenderSettings : Object
	{
		static Color s_Ambient = new Color(0.2f, 0.2f, 0.2f, 1f);

		public static Color ambientLight { get { return s_Ambient; } set { s_Ambient = value; } }
	}

	public sealed class Gizmos
	{
		public static Color color { set { } }

		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
