/*
 * Exposes a CaveGenerator and draws three circles of radius Radius in its local XZ, XY and YZ
 * planes, hinting at a sphere; the Bevel band is not drawn. It also sets the inherited shadow
 * colour to black, which DrawPreview uses for the bounding box and slices.
 */
using UnityEngine;

namespace TelnoFen.VoxelGenerator.GenerationComponents
{
	[AddComponentMenu("Voxel Generator/Nature/Cave")]
	public class CaveGeneratorBehaviour : GeneratorBehaviour
	{
		#region Характеристики
		/// <summary>
		/// Хранит данные CaveGenerator для генерации
		/// </summary>
		public CaveGenerator Cave = new CaveGenerator();
		#endregion
		#region Специальные методы
		/// <summary>
		/// Получить Cave для генерации
		/// </summary>
		/// <returns></returns>
		public override GeneratorObject GetGeneratableObject()
		{
			return Cave;
		}
		#endregion
		#region Переопределения
		/// <summary>
		/// Исполняющиеся действия в редакторе
		/// </summary>
		public override void ShowGizmos()
		{
			// OnDrawGizmosSelected calls ShowGizmos before DrawPreview, so the preview picks up
			// black from here.
			shadow
				= Gizmos.color
				= Color.black;
			float Rmax = Cave.Radius;
			// 36 segments of 10 degrees; the last ends at 360, closing the circle.
			for (float angle = 0; angle < 360; angle += 10)
			{
				Gizmos.DrawLine(MakeVector(Cos(angle)
						, 0
						, Sin(angle)
						, Rmax),
					MakeVector(Cos(angle + 10)
						, 0
						, Sin(angle + 10)
						, Rmax));
			}
			for (float angle = 0; angle < 360; angle += 10)
			{
				Gizmos.DrawLine(MakeVector(Cos(angle)
						, Sin(angle)
						, 0
						, Rmax),
					MakeVector(Cos(angle + 10)
						, Sin(angle + 10)
						, 0
						, Rmax));

			}
			for (float angle = 0; angle < 360; angle += 10)
			{
				Gizmos.DrawLine(MakeVector(0
						, Sin(angle)
						, Cos(angle)
						, Rmax),
					MakeVector(0
						, Sin(angle + 10)
						, Cos(angle + 10)
						, Rmax));
			}
		}
		#endregion
	}
}
