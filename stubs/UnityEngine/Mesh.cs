// Stand-in for Unity's Mesh: keeps its arrays (vertices, normals, colors32, uv, uv2, sub-mesh
// triangles) as set, hands out copies as Unity does, and computes bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] vertices_ = new Vector3[0];
		Vector3[] normals_ = new Vector3[0];
		Color[] colors_ = new Color[0];
		Vector2[] uv_ = new Vector2[0];
		Vector2[] uv2_ = new Vector2[0];
		List<int[]> submeshes_ = new List<int[]> { new int[0] };
		Bounds bounds_;

		public Mesh() { }

		public Vector3[] vertices
		{
			get { return (Vector3[])vertices_.Clone(); }
			set { vertices_ = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])normals_.Clone(); }
			// Any length is kept here, whereas Unity rejects a normals array whose length differs
			// from the vertex count and logs an error.
			set { normals_ = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Color32[] colors32
		{
			get { return Array.ConvertAll(colors_, c => (Color32)c); }
			set { colors_ = value == null ? new Color[0] : Array.ConvertAll(value, c => (Color)c); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])uv_.Clone(); }
			set { uv_ = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public Vector2[] uv2
		{
			get { return (Vector2[])uv2_.Clone(); }
			set { uv2_ = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		/// All sub-meshes' triangles in one array; setting makes a single sub-mesh.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] s in submeshes_)
				{
					all.AddRange(s);
				}
				return all.ToArray();
			}
			set
			{
				// Indices are not checked against the vertex count here, whereas Unity refuses
				// triangles that reference missing vertices.
				submeshes_ = new List<int[]> { value == null ? new int[0] : (int[])value.Clone() };
				RecalculateBounds();
			}
		}

		public int vertexCount { get { return vertices_.Length; } }

		public int subMeshCount
		{
			get { return submeshes_.Count; }
			set
			{
				while (submeshes_.Count < value)
				{
					submeshes_.Add(new int[0]);
				}
				if (value < submeshes_.Count)
				{
					submeshes_.RemoveRange(value, submeshes_.Count - value);
				}
			}
		}

		public Bounds bounds
		{
			get { return bounds_; }
			set { bounds_ = value; }
		}

		internal Vector3[] VerticesNoCopy { get { return vertices_; } }
		internal List<int[]> SubmeshesNoCopy { get { return submeshes_; } }

		public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
		public void SetNormals(List<Vector3> inNormals) { normals = inNormals.ToArray(); }

		public void SetUVs(int channel, List<Vector2> uvs)
		{
			// Only channels 0 and 1 are kept and any other channel is silently ignored, though
			// Unity accepts higher UV channels too.
			if (channel == 0)
			{
				uv = uvs.ToArray();
			}
			else if (channel == 1)
			{
				uv2 = uvs.ToArray();
			}
		}

		public void SetTriangles(int[] inTriangles, int submesh, bool calculateBounds)
		{
			// Unity logs an error when submesh is past subMeshCount; this stub grows the sub-mesh
			// list to fit instead.
			if (submesh >= submeshes_.Count)
			{
				subMeshCount = submesh + 1;
			}
			submeshes_[submesh] = inTriangles == null ? new int[0] : (int[])inTriangles.Clone();
			if (calculateBounds)
			{
				RecalculateBounds();
			}
		}

		public void SetTriangles(List<int> inTriangles, int submesh) { SetTriangles(inTriangles.ToArray(), submesh, true); }

		public void Clear() { Clear(true); }

		public void Clear(bool keepVertexLayout)
		{
			vertices_ = new Vector3[0];
			normals_ = new Vector3[0];
			colors_ = new Color[0];
			uv_ = new Vector2[0];
			uv2_ = new Vector2[0];
			submeshes_ = new List<int[]> { new int[0] };
			bounds_ = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (vertices_.Length == 0)
			{
				bounds_ = new Bounds();
				return;
			}
			Vector3 min = vertices_[0], max = vertices_[0];
			foreach (Vector3 v in vertices_)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			Bounds b = new Bounds();
			b.SetMinMax(min, max);
			bounds_ = b;
		}

		internal override Object CloneAsset()
		{
			Mesh m = (Mesh)base.CloneAsset();
			m.submeshes_ = new List<int[]>(submeshes_);
			return m;
		}

		/// A box mesh of the given size centred on the origin (24 vertices, outward normals).
		internal static Mesh CreateBox(string name, Vector3 size)
		{
			Mesh m = new Mesh();
			m.name = name;
			List<Vector3> verts = new List<Vector3>();
			List<Vector3> norms = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> tris = new List<int>();
			Vector3[] dirs = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
			foreach (Vector3 n in dirs)
			{
				Vector3 u = Mathf.Abs(n.y) > 0.5f ? Vector3.right : Vector3.up;
				Vector3 v = Vector3.Cross(n, u);
				int start = verts.Count;
				foreach (Vector2 c in new[] { new Vector2(-1f, -1f), new Vector2(-1f, 1f), new Vector2(1f, 1f), new Vector2(1f, -1f) })
				{
					verts.Add(Vector3.Scale(n + u * c.x + v * c.y, size * 0.5f));
					norms.Add(n);
					uvs.Add(new Vector2((c.x + 1f) / 2f, (c.y + 1f) / 2f));
				}
				tris.AddRange(new[] { start, start + 1, start + 2, start, start + 2, start + 3 });
			}
			m.SetVertices(verts);
			m.SetNormals(norms);
			m.SetUVs(0, uvs);
			m.SetTriangles(tris, 0);
			return m;
		}
	}
}
