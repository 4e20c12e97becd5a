// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer and TextMesh (engine replacement: state only, nothing is drawn).
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];
		/// <summary>Slots whose material is an instance this renderer made (runtime bookkeeping, like Unity's per-renderer instances).</summary>
		[NonSerialized] bool[] m_Instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				Material[] m = (Material[])(m_Materials.Length > 0 ? m_Materials.Clone() : new Material[1]);
				m[0] = value;
				m_Materials = m;
				if (m_Instanced != null && m_Instanced.Length > 0) m_Instanced[0] = false;
			}
		}

		/// <summary>Copy of the material slots; the setter replaces them (arrays are never changed in place, so clones may share them).</summary>
		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = null; }
		}

		/// <summary>Reading makes (once) and keeps an instance copy of the first shared material, as Unity does.</summary>
		public Material material
		{
			get { return m_Materials.Length > 0 ? Instance(0) : null; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] r = new Material[m_Materials.Length];
				for (int i = 0; i < r.Length; i++) r[i] = Instance(i);
				return r;
			}
		}

		Material Instance(int i)
		{
			if (m_Instanced == null || m_Instanced.Length != m_Materials.Length) m_Instanced = new bool[m_Materials.Length];
			if (!m_Instanced[i] && m_Materials[i] != null)
			{
				Material[] m = (Material[])m_Materials.Clone();
				m[i] = new Material(m[i]) { name = m[i].name + " (Instance)" };
				m_Materials = m;
				m_Instanced[i] = true;
			}
			return m_Materials[i];
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		float[] m_Weights = new float[0];

		public float GetBlendShapeWeight(int index) => index >= 0 && index < m_Weights.Length ? m_Weights[index] : 0f;

		public void SetBlendShapeWeight(int index, float value)
		{
			if (index < 0) return;
			float[] w = new float[Math.Max(m_Weights.Length, index + 1)];
			Array.Copy(m_Weights, w, m_Weights.Length);
			w[index] = value;
			m_Weights = w;
		}
	}

	public sealed class TextMesh : Component
	{
	}
}
