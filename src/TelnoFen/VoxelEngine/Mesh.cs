/*
 * The engine's own mesh buffer, filled quad by quad off the main thread: four vertices and six
 * triangle indices per quad, sized for MaxQuadCount quads of which visibleQuadCount are used.
 * FlushToUnity copies the used quads into an engine mesh on the main thread.
 */
using System;
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public class Mesh
	{
		public Vector3[] vertices;
		public Vector3[] normals;
		public Color32[] colors;
		public Vector2[] uv;
		public int[] triangles;
		public int visibleQuadCount;
		/// <summary>
		/// Index of the pool the mesh came from (MultiPoolMeshHolder).
		/// </summary>
		public int poolSizeIndex;

		public int MaxQuadCount { get; private set; }

		public void SetSize(int quadCount)
		{
			MaxQuadCount = quadCount;
			vertices = new Vector3[quadCount * 4];
			normals = new Vector3[quadCount * 4];
			colors = new Color32[quadCount * 4];
			uv = new Vector2[quadCount * 4];
			triangles = new int[quadCount * 6];
		}

		/// <summary>
		/// Copies the used quads to the start of target's arrays.
		/// </summary>
		public void CopyTo(Mesh target)
		{
			int v = visibleQuadCount * 4;
			Array.Copy(vertices, target.vertices, v);
			Array.Copy(normals, target.normals, v);
			Array.Copy(colors, target.colors, v);
			Array.Copy(uv, target.uv, v);
			Array.Copy(triangles, target.triangles, visibleQuadCount * 6);
		}

		/// <summary>
		/// Collapses every quad past visibleQuadCount to zero-area triangles.
		/// </summary>
		public void FillRestOfMeshWithVoid(bool clearVertices)
		{
			for (int i = visibleQuadCount * 6; i < triangles.Length; i++)
			{
				triangles[i] = 0;
			}
		}

		/// <summary>
		/// Appends src's quads rotated by rot, moved by offset and tinted with color; src's
		/// vertices are around the cell centre.
		/// </summary>
		public void PushMesh(Mesh src, Vector3 offset, Quaternion rot, Color color)
		{
			int vertBase = visibleQuadCount * 4;
			int triBase = visibleQuadCount * 6;
			int vertCount = src.visibleQuadCount * 4;
			Color32 tint = color;
			for (int i = 0; i < vertCount; i++)
			{
				vertices[vertBase + i] = rot * src.vertices[i] + offset;
				normals[vertBase + i] = rot * src.normals[i];
				colors[vertBase + i] = tint;
				uv[vertBase + i] = src.uv[i];
			}
			for (int i = 0; i < src.visibleQuadCount * 6; i++)
			{
				triangles[triBase + i] = src.triangles[i] + vertBase;
			}
			visibleQuadCount += src.visibleQuadCount;
		}

		/// <summary>
		/// Uploads the used quads; main thread only.
		/// </summary>
		public void FlushToUnity(UnityEngine.Mesh m)
		{
			int v = visibleQuadCount * 4;
			var vs = new Vector3[v];
			var ns = new Vector3[v];
			var cs = new Color32[v];
			var us = new Vector2[v];
			var ts = new int[visibleQuadCount * 6];
			Array.Copy(vertices, vs, v);
			Array.Copy(normals, ns, v);
			Array.Copy(colors, cs, v);
			Array.Copy(uv, us, v);
			Array.Copy(triangles, ts, ts.Length);
			m.Clear();
			m.vertices = vs;
			m.normals = ns;
			m.colors32 = cs;
			m.uv = us;
			m.triangles = ts;
			m.RecalculateBounds();
		}
	}
}
