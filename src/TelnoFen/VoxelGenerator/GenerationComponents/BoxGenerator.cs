using System;
using TelnoFen.VoxelEngine;
using UnityEngine;


namespace TelnoFen.VoxelGenerator.GenerationComponents
{
	[Serializable]
	public class BoxGenerator : GeneratorObject
	{
		#region Графические функции
		[Space(10)]
		public float SizeX;
		public float SizeY;
		public float SizeZ;
		#endregion
		#region Переопределения
		/// <summary>
		/// Получить максимальные позиции блоков под генератор
		/// </summary>
		/// <returns> Максимальная позиция </returns>
		public override VoxelKey GetMaxKey()
		{
			// Y bounds get 2 extra blocks on each side: centre y 10, SizeY 4 gives max key 14.
			// Casting to int truncates toward zero, not down.
			return new VoxelKey((int)(transform.position.x + (SizeX / 2))
						, (int)(transform.position.y + (SizeY / 2 + 2))
						, (int)(transform.position.z + (SizeZ / 2)));
		}
		/// <summary>
		/// Получить минимальные позиции блоков под генератор
		/// </summary>
		/// <returns> Минимальная позиция </returns>
		public override VoxelKey GetMinKey()
		{
			return new VoxelKey((int)(transform.position.x - (SizeX / 2))
							, (int)(transform.position.y - (SizeY / 2 + 2))
							, (int)(transform.position.z - (SizeZ / 2)));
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
			// Strict comparisons: a point exactly on a face is outside; with a size of 0 nothing
			// is inside.
			if (Mathf.Abs(pos.x) < (SizeX / 2)
				&& Mathf.Abs(pos.y) < (SizeY / 2)
				&& Mathf.Abs(pos.z) < (SizeZ / 2))
			{
				return 1;
			}
			else
			{
				return 0;
			}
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
			if (Mathf.Abs(pos.x) < (SizeX / 2)
				&& Mathf.Abs(pos.y) < (SizeY / 2)
				&& Mathf.Abs(pos.z) < (SizeZ / 2))
			{
				return Material;
			}
			else
			{
				return 0;
			}
		}
		#endregion
	}
}
