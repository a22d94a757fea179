using System;
using TelnoFen.VoxelEngine;
using UnityEngine;


namespace TelnoFen.VoxelGenerator.GenerationComponents
{
	[Serializable]
	public class CaveGenerator : GeneratorObject
	{
		#region Графические функции
		[Space(10)]
		public float Radius;
		public float Bevel;
		#endregion
		#region Переопределения
		/// <summary>
		/// Получить максимальные позиции блоков под генератор
		/// </summary>
		/// <returns> Максимальная позиция </returns>
		public override VoxelKey GetMaxKey()
		{
			// Bounds reach two bevels past the radius on every axis so the noisy fade is not cut
			// off.
			return new VoxelKey((int)(transform.position.x + (Radius + (Bevel * 2)))
						, (int)(transform.position.y + (Radius + (Bevel * 2)))
						, (int)(transform.position.z + (Radius + (Bevel * 2))));
		}
		/// <summary>
		/// Получить минимальные позиции блоков под генератор
		/// </summary>
		/// <returns> Минимальная позиция </returns>
		public override VoxelKey GetMinKey()
		{
			return new VoxelKey((int)(transform.position.x - (Radius + (Bevel * 2)))
							, (int)(transform.position.y - (Radius + (Bevel * 2)))
							, (int)(transform.position.z - (Radius + (Bevel * 2))));
		}
		public override void Validate()
		{
			// Radius of at least 1 and non-negative Bevel keep the bounds and the field defined.
			if (Radius < 1)
			{
				Radius = 1;
			}
			if (Bevel < 0)
			{
				Bevel = 0;
			}
		}
		/// <summary>
		/// Получить значения под указанными координатами 
		/// </summary>
		/// <param name="key"> Координаты </param>
		/// <param name="pos"> Смещение </param>
		/// <returns> Значение не обёрнутое в модуль </returns>
		public override float WrappedGetValue(VoxelKey key
			, Vector3 pos)
		{
			float Rmax = Radius;
			float Rmin = Radius + Bevel;
			// Radius 5, Bevel 2: distance 5 gives 1, distance 7 gives 0, distance 3 gives 2. With
			// Bevel 0 the edge is sharp: 1 inside the radius, 0 outside.
			float value = Rmin > Rmax ? (Rmin - pos.magnitude) / (Rmin - Rmax) : (pos.magnitude < Rmax ? 1 : 0);
			return value + GetNoise(key.ToVector3());
		}
		/// <summary>
		/// Получить блоки под указанными координатами
		/// </summary>
		/// <param name="key"> Координаты </param>
		/// <param name="pos"> Смещение </param>
		/// <returns> Блок </returns>
		public override ushort WrappedGetVoxel(VoxelKey key
			, Vector3 pos)
		{
			// Sets no block type; the cave acts only through its value.
			return 0;
		}
		#endregion
	}
}
