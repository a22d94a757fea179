/*
 * Exposes a BoxGenerator to the generation pipeline and draws its outline in the editor.
 * GetGeneratableObject returns the same Box each time, so inspector edits change what is
 * generated. ShowGizmos builds eight corners at plus or minus half of each size through
 * MakeVector, which maps local points to world space through the generator's transform, then draws
 * twelve edges.
 */
using UnityEngine;

namespace TelnoFen.VoxelGenerator.GenerationComponents
{
	[AddComponentMenu("Voxel Generator/Geometry/Box")]
	public class BoxGeneratorBehaviour : GeneratorBehaviour
	{
		#region Характеристики
		/// <summary>
		/// Хранит данные параллелепипеда для генерации
		/// </summary>
		public BoxGenerator Box = new BoxGenerator();
		#endregion
		#region Специальные методы
		/// <summary>
		/// Получить параллелепипед для генерации
		/// </summary>
		/// <returns></returns>
		public override GeneratorObject GetGeneratableObject()
		{
			// The base class's Update writes this behaviour's transform into this instance.
			return Box;
		}
		#endregion
		#region Переопределения
		/// <summary>
		/// Исполняемые действия в редакторе
		/// </summary>
		public override void ShowGizmos()
		{
			// Xa to Xd lie on the +x face and Ya to Yd on the -x face; each set runs around its
			// face in order, so consecutive lines form a rectangle.
			Vector3 Xa = MakeVector(Box.SizeX * .5f
				, Box.SizeY * .5f
				, Box.SizeZ * .5f);
			Vector3 Xb = MakeVector(Box.SizeX * .5f
				, Box.SizeY * .5f
				, -Box.SizeZ * .5f);
			Vector3 Xc = MakeVector(Box.SizeX * .5f
				, -Box.SizeY * .5f
				, -Box.SizeZ * .5f);
			Vector3 Xd = MakeVector(Box.SizeX * .5f
				, -Box.SizeY * .5f
				, Box.SizeZ * .5f);
			Vector3 Ya = MakeVector(-Box.SizeX * .5f
				, Box.SizeY * .5f
				, Box.SizeZ * .5f);
			Vector3 Yb = MakeVector(-Box.SizeX * .5f
				, Box.SizeY * .5f
				, -Box.SizeZ * .5f);
			Vector3 Yc = MakeVector(-Box.SizeX * .5f
				, -Box.SizeY * .5f
				, -Box.SizeZ * .5f);
			Vector3 Yd = MakeVector(-Box.SizeX * .5f
				, -Box.SizeY * .5f
				, Box.SizeZ * .5f);
			// Four edges per face, then four joining matching corners.
			Gizmos.color = Color.grey;
			Gizmos.DrawLine(Xa, Xb);
			Gizmos.DrawLine(Xb, Xc);
			Gizmos.DrawLine(Xc, Xd);
			Gizmos.DrawLine(Xd, Xa);
			Gizmos.DrawLine(Ya, Yb);
			Gizmos.DrawLine(Yb, Yc);
			Gizmos.DrawLine(Yc, Yd);
			Gizmos.DrawLine(Yd, Ya);
			Gizmos.DrawLine(Xa, Ya);
			Gizmos.DrawLine(Xb, Yb);
			Gizmos.DrawLine(Xc, Yc);
			Gizmos.DrawLine(Xd, Yd);
		}
		#endregion
	}
}
