using System;
using TelnoFen.VoxelEngine;
using UnityEngine;

namespace TelnoFen.VoxelGenerator.GenerationComponents
{
	[Serializable]
	public class FlatAreaGenerator : GeneratorObject
	{
		#region Графические функции
		[Space(10)]
		public float Radius = 30;
		public float Bevel = 10;
		public float ValueHeight = 5;
		[Space(10)]
		public ushort LiquidBlock = 14;
		public ushort BottomBlock = 8;
		#endregion
		#region Переопределения
		/// <summary>
		/// Получить максимальные позиции блоков под генератор
		/// </summary>
		/// <returns>Максимальная позиция</returns>
		public override VoxelKey GetMaxKey()
		{
			// Y extends only Radius + Bevel, while X and Z extend two bevels past the radius.
			return new VoxelKey((int)(transform.position.x + (Radius + (Bevel * 2)))
				, (int)(transform.position.y + (Radius + Bevel))
				, (int)(transform.position.z + (Radius + (Bevel * 2))));
		}
		/// <summary>
		/// Получить минимальные позиции блоков под генератор
		/// </summary>
		/// <returns>Минимальная позиция</returns>
		public override VoxelKey GetMinKey()
		{
			return new VoxelKey((int)(transform.position.x - (Radius + (Bevel * 2)))
				, (int)(transform.position.y - (Radius + Bevel))
				, (int)(transform.position.z - (Radius + (Bevel * 2))));
		}
		public override void Validate()
		{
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
		/// <param name="key">Координаты</param>
		/// <param name="pos">Смещение</param>
		/// <returns> Значение не обёрнутое в модуль </returns>
		public override float WrappedGetValue(VoxelKey key
			, Vector3 pos)
		{
			// Stretching y by Radius / ValueHeight squashes the shape vertically: with 30 and 5, y
			// = 5 counts as 30.
			pos.y *= Radius / ValueHeight;
			float value = Bevel > 0 ? (Radius + Bevel - pos.magnitude) / Bevel : (pos.magnitude < Radius ? 1 : 0);
			// Radius 30, Bevel 10: distance 30 gives 1.2 and distance 40 gives 0, before noise;
			// with Bevel 0, 1.2 inside the radius and 0 outside.
			return (1.2f * value) + GetNoise(key.ToVector3());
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
			// Only cells below the centre get blocks; liquid where the field exceeds 0.5, bottom
			// block elsewhere.
			if (pos.y < 0)
			{
				if (GetValue(key) > .5)
				{
					return LiquidBlock;
				}
				return BottomBlock;
			}
			return 0;
		}
		#endregion
	}
}
