/*
 * Reads Wavefront OBJ text (v, vt, vn and f lines; other lines are skipped) into a RawMesh of
 * quads. Each face becomes four vertices and six indices; a triangle repeats its last corner.
 * Faces with more than four corners keep their first four. Vertices are white.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace TelnoFen.MagicCraft.MeshParser
{
	public class ObjParser
	{
		public RawMesh rawMesh = new RawMesh();

		public void Parse(string objText)
		{
			var positions = new List<Vector3>();
			var normals = new List<Vector3>();
			var uvs = new List<Vector2>();
			var corners = new List<FaceIndex>();

			foreach (string rawLine in objText.Split('\n'))
			{
				string[] parts = rawLine.Trim().Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 0)
				{
					continue;
				}
				switch (parts[0])
				{
					case "v":
						positions.Add(new Vector3(Float(parts[1]), Float(parts[2]), Float(parts[3])));
						break;
					case "vn":
						normals.Add(new Vector3(Float(parts[1]), Float(parts[2]), Float(parts[3])));
						break;
					case "vt":
						uvs.Add(new Vector2(Float(parts[1]), Float(parts[2])));
						break;
					case "f":
						corners.Clear();
						for (int i = 1; i < parts.Length && corners.Count < 4; i++)
						{
							corners.Add(ParseCorner(parts[i]));
						}
						while (corners.Count < 4)
						{
							corners.Add(corners[corners.Count - 1]);
						}
						AddFace(corners, positions, normals, uvs);
						break;
				}
			}
		}

		private void AddFace(List<FaceIndex> corners, List<Vector3> positions, List<Vector3> normals, List<Vector2> uvs)
		{
			int start = rawMesh.ver.Count;
			foreach (FaceIndex c in corners)
			{
				rawMesh.ver.Add(positions[c.ver]);
				rawMesh.nor.Add(c.nor >= 0 ? normals[c.nor] : new Vector3(0, 1, 0));
				rawMesh.tex.Add(c.tex >= 0 ? uvs[c.tex] : new Vector2(0, 0));
				rawMesh.col.Add(new Color32(255, 255, 255, 255));
			}
			rawMesh.tri.AddRange(new[] { start, start + 1, start + 2, start, start + 2, start + 3 });
		}

		/// <summary>
		/// "v", "v/t", "v//n" or "v/t/n", 1-based; a missing index gives -1.
		/// </summary>
		private static FaceIndex ParseCorner(string text)
		{
			string[] parts = text.Split('/');
			return new FaceIndex
			{
				ver = int.Parse(parts[0]) - 1,
				tex = parts.Length > 1 && parts[1].Length > 0 ? int.Parse(parts[1]) - 1 : -1,
				nor = parts.Length > 2 && parts[2].Length > 0 ? int.Parse(parts[2]) - 1 : -1
			};
		}

		private static float Float(string text)
		{
			return float.Parse(text, CultureInfo.InvariantCulture);
		}
	}
}
