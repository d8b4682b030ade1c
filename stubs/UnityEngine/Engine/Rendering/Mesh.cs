// Stand-in for the Unity engine: Mesh (keeps its arrays, computes bounds, normals and combined meshes) and MeshFilter.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		private Vector3[] _vertices = new Vector3[0];
		private Vector3[] _normals = new Vector3[0];
		private Vector2[] _uv = new Vector2[0];
		private Vector2[] _uv2 = new Vector2[0];
		private Color[] _colors = new Color[0];
		private int[] _triangles = new int[0];
		private Bounds _bounds;
		internal bool dynamic;

		public Mesh()
		{
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = Copy(value); }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])_normals.Clone(); }
			set { _normals = Copy(value); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])_uv.Clone(); }
			set { _uv = Copy(value); }
		}

		public Vector2[] uv2
		{
			get { return (Vector2[])_uv2.Clone(); }
			set { _uv2 = Copy(value); }
		}

		public Color[] colors
		{
			get { return (Color[])_colors.Clone(); }
			set { _colors = Copy(value); }
		}

		public int[] triangles
		{
			get { return (int[])_triangles.Clone(); }
			set
			{
				// Nothing is checked here, while Unity rejects a triangle array whose indices
				// point past the vertex array and reports an error.
				_triangles = Copy(value);
				RecalculateBounds();
			}
		}

		public int vertexCount
		{
			get { return _vertices.Length; }
		}

		/// <summary>
		/// Read only here, while Unity's bounds can also be set.
		/// </summary>
		public Bounds bounds
		{
			get { return _bounds; }
		}

		private static T[] Copy<T>(T[] a)
		{
			return a == null ? new T[0] : (T[])a.Clone();
		}

		public void Clear()
		{
			Clear(true);
		}

		// keepVertexLayout only matters to the graphics card
		public void Clear(bool keepVertexLayout)
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_uv = new Vector2[0];
			_uv2 = new Vector2[0];
			_colors = new Color[0];
			_triangles = new int[0];
			_bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				_bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(_vertices[0], Vector3.zero);
			foreach (Vector3 v in _vertices) b.Encapsulate(v);
			_bounds = b;
		}

		// each vertex's normal: the sum of its triangles' face normals, made unit length
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[_vertices.Length];
			for (int i = 0; i + 2 < _triangles.Length; i += 3)
			{
				int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
				Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
				n[a] = n[a] + face;
				n[b] = n[b] + face;
				n[c] = n[c] + face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			_normals = n;
		}

		// hands the mesh to the graphics card: there is none
		public void UploadMeshData(bool markNoLongerReadable)
		{
		}

		public void MarkDynamic()
		{
			dynamic = true;
		}

		// one mesh from several, each moved by its matrix when useMatrices (one sub-mesh here either way)
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> vs = new List<Vector3>();
			List<Vector3> ns = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<Vector2> uv2s = new List<Vector2>();
			List<Color> cs = new List<Color>();
			List<int> ts = new List<int>();
			bool allNormals = true, allUv = true, allUv2 = true, allColors = true;
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if ((object)m == null) continue;
				int offset = vs.Count;
				Matrix4x4 matrix = useMatrices ? ci.transform : Matrix4x4.identity;
				foreach (Vector3 v in m._vertices) vs.Add(matrix.MultiplyPoint3x4(v));
				foreach (Vector3 v in m._normals) ns.Add(matrix.MultiplyVector(v).normalized);
				uvs.AddRange(m._uv);
				uv2s.AddRange(m._uv2);
				cs.AddRange(m._colors);
				foreach (int t in m._triangles) ts.Add(t + offset);
				allNormals &= m._normals.Length == m._vertices.Length;
				allUv &= m._uv.Length == m._vertices.Length;
				allUv2 &= m._uv2.Length == m._vertices.Length;
				allColors &= m._colors.Length == m._vertices.Length;
			}
			Clear();
			_vertices = vs.ToArray();
			if (allNormals) _normals = ns.ToArray();
			if (allUv) _uv = uvs.ToArray();
			if (allUv2) _uv2 = uv2s.ToArray();
			if (allColors) _colors = cs.ToArray();
			_triangles = ts.ToArray();
			RecalculateBounds();
		}

		internal override Object CloneObject()
		{
			Mesh copy = (Mesh)base.CloneObject();
			copy._vertices = Copy(_vertices);
			copy._normals = Copy(_normals);
			copy._uv = Copy(_uv);
			copy._uv2 = Copy(_uv2);
			copy._colors = Copy(_colors);
			copy._triangles = Copy(_triangles);
			return copy;
		}
	}

	/// <summary>
	/// Only sharedMesh is kept, without Unity's mesh property, which copies the shared mesh on
	/// first use.
	/// </summary>
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}
}
