// Stand-in for UnityEngine.Mesh (engine replacement: mesh data arrays with submeshes, no GPU upload).
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Vector2[] m_Uv = new Vector2[0];
		Vector2[] m_Uv2 = new Vector2[0];
		Color32[] m_Colors32 = new Color32[0];
		int[][] m_SubMeshes = { new int[0] };

		static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

		// Getters return copies, as Unity does.
		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
		public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(m_Uv2); } set { m_Uv2 = Copy(value); } }
		public Color32[] colors32 { get { return Copy(m_Colors32); } set { m_Colors32 = Copy(value); } }

		/// <summary>Changing the count keeps the existing submeshes and adds empty ones.</summary>
		public int subMeshCount
		{
			get { return m_SubMeshes.Length; }
			set
			{
				int[][] s = new int[Math.Max(value, 1)][];
				for (int i = 0; i < s.Length; i++) s[i] = i < m_SubMeshes.Length ? m_SubMeshes[i] : new int[0];
				m_SubMeshes = s;
			}
		}

		/// <summary>Setting makes a single submesh.</summary>
		public int[] triangles { set { m_SubMeshes = new int[][] { Copy(value) }; } }

		public int[] GetTriangles(int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Length) throw new IndexOutOfRangeException("Failed getting triangles. Submesh index is out of bounds.");
			return Copy(m_SubMeshes[submesh]);
		}

		/// <summary>
		/// Unlike Unity, nothing here checks that the index count is a multiple of three or that
		/// the indices stay within the vertex array.
		/// </summary>
		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Length) throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
			int[][] s = (int[][])m_SubMeshes.Clone();
			s[submesh] = Copy(triangles);
			m_SubMeshes = s;
		}
	}
}
