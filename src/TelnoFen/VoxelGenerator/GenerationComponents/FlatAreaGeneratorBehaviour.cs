/*
 * Exposes a FlatAreaGenerator and draws three grey circles of radius Radius in its local planes.
 * The vertical squashing by ValueHeight used in generation is not drawn, and shadow keeps its
 * default white for the preview.
 */
using UnityEngine;

namespace TelnoFen.VoxelGenerator.GenerationComponents
{
	[AddComponentMenu("Voxel Generator/Nature/FlatArea")]
	public class FlatAreaGeneratorBehaviour : GeneratorBehaviour
	{
		#region Характеристики
		/// <summary>
		/// Хранит данные FlatAreaGenerator для генерации
		/// </summary>
		public FlatAreaGenerator FlatArea = new FlatAreaGenerator();
		#endregion
		#region Специальные методы
		/// <summary>
		/// Получить FlatArea для генерации
		/// </summary>
		/// <returns></returns>
		public override GeneratorObject GetGeneratableObject()
		{
			return FlatArea;
		}
		#endregion
		#region Переопределения
		/// <summary>
		/// Исполняющиеся действия в редакторе
		/// </summary>
		public override void ShowGizmos()
		{
			// Only the gizmo colour is set; shadow is left unchanged.
			Gizmos.color
				= Color.grey;
			float Rmax = FlatArea.Radius;
			// Steps of 11 degrees give 33 segments; the last ends at 363, overlapping the start by
			// 3 degrees so the circle closes.
			for (float angle = 0; angle < 360; angle += 11)
			{
				Gizmos.DrawLine(MakeVector(Cos(angle)
						, 0
						, Sin(angle)
						, Rmax),
					MakeVector(Cos(angle + 11)
						, 0
						, Sin(angle + 11)
						, Rmax));
			}
			for (float angle = 0; angle < 360; angle += 11)
			{
				Gizmos.DrawLine(MakeVector(Cos(angle)
						, Sin(angle)
						, 0
						, Rmax),
					MakeVector(Cos(angle + 11)
						, Sin(angle + 11)
						, 0
						, Rmax));

			}
			for (float angle = 0; angle < 360; angle += 11)
			{
				Gizmos.DrawLine(MakeVector(0
						, Sin(angle)
						, Cos(angle)
						, Rmax),
					MakeVector(0
						, Sin(angle + 11)
						, Cos(angle + 11)
						, Rmax));
			}
		}
		#endregion
	}
}
