using TelnoFen.VoxelEngine;
using UnityEngine;

namespace TelnoFen.VoxelGenerator.GenerationComponents
{
	[ExecuteInEditMode]
	public abstract class GeneratorBehaviour : MonoBehaviour
	{
		#region Характеристики
		/// <summary>
		/// Показывать ли границу генератора
		/// </summary>
		public bool ShowPreview;
		/// <summary>
		/// Не убирать ли отрисовку
		/// при отсутствии выделения
		/// </summary>
		public bool KeepGizmos = true;
		/// <summary>
		/// Предварительный размер отрисовки
		/// </summary>
		public float PreviewSize = 10;
		/// <summary>
		/// Тип прорисовки границ
		/// </summary>
		public AxisRender Preview = AxisRender.NoAxis;
		/// <summary>
		/// Тень
		/// </summary>
		protected Color shadow = Color.white;
		#endregion
		#region Специальные методы
		/// <summary>
		/// Оновление
		/// </summary>
		private void Update()
		{
			GeneratorObject gen = GetGeneratableObject();

			// The generator reads position and rotation through this wrapper, so it is only
			// current after Update has run.
			gen.transform.t = transform;
			name = gen.GetType().Name;
		}
		#region Переопределения
		/// <summary>
		/// Отрисовка вне зависимости от выделения
		/// </summary>
		private void OnDrawGizmos()
		{
			// OnDrawGizmos calls OnDrawGizmosSelected when KeepGizmos is set, so Validate runs
			// twice in that path.
			GetGeneratableObject().Validate();
			if (KeepGizmos)
			{
				OnDrawGizmosSelected();
			}
		}
		/// <summary>
		/// Отрисовка при выбраности
		/// </summary>
		private void OnDrawGizmosSelected()
		{
			GetGeneratableObject().Validate();
			ShowGizmos();
			if (ShowPreview)
			{
				DrawPreview();
			}
		}
		/// <summary>
		/// Отрисовка границ
		/// </summary>
		public void DrawPreview()
		{
			Gizmos.color = shadow;
			VoxelKey key = new VoxelKey();

			GeneratorObject gen = GetGeneratableObject();
			gen.CalculateMinMax();
			// Box over the region bounds from CalculateMinMax. Key division is integer, so odd
			// sums round toward zero.
			Gizmos.DrawWireCube((gen.region.max
					+ gen.region.min)
				.ToVector3() / 2
				, (gen.region.max
					- gen.region.min)
				.ToVector3());

			// The preview grid is PreviewSize cells wide; PreviewSize 10 gives centre -5 to centre
			// +5.
			int max = (int)PreviewSize;
			float[,] data;
			VoxelKey center = new VoxelKey(transform.position);

			int minX = center.x - (max / 2);
			int maxX = center.x + (max / 2);

			int minY = center.y - (max / 2);
			int maxY = center.y + (max / 2);

			int minZ = center.z - (max / 2);
			int maxZ = center.z + (max / 2);

			// Threshold for the marching-squares style outline of cells whose field crosses this
			// value.
			float Liquid = .2f;
			int Axis = 0;
			// An axis choice keeps a 2-cell slab around the centre instead of the whole cube.
			switch (Preview)
			{
				case AxisRender.AxisX:
				{
					Axis = (minX + maxX) / 2;
					minX = Axis - 1;
					maxX = Axis + 1;
					break;
				}
				case AxisRender.AxisY:
				{
					Axis = (minY + maxY) / 2;
					minY = Axis - 1;
					maxY = Axis + 1;
					break;
				}
				case AxisRender.AxisZ:
				{
					Axis = (minZ + maxZ) / 2;
					minZ = Axis - 1;
					maxZ = Axis + 1;
					break;
				}
			}
			for (key.y = minY; key.y < maxY; key.y++)
			{
				// One X by Z slice per Y layer.
				data = new float[max, max];
				for (key.z = minZ; key.z < maxZ; key.z++)
				{
					for (key.x = minX; key.x < maxX; key.x++)
					{
						data[key.x - minX, key.z - minZ]
							= gen.GetValue(key);
					}
				}
				for (key.z = minZ; key.z < maxZ; key.z++)
				{
					for (key.x = minX; key.x < maxX; key.x++)
					{
						// Neighbours past the last column or row are clamped to the edge, so the
						// outer cells repeat edge values.
						float a = data[Mathf.Min(key.x - minX, maxX - minX - 1)
							, Mathf.Min(key.z - minZ, maxZ - minZ - 1)];
						float b = data[Mathf.Min(key.x + 1 - minX, maxX - minX - 1)
							, Mathf.Min(key.z - minZ, maxZ - minZ - 1)];
						float c = data[Mathf.Min(key.x - minX, maxX - minX - 1)
							, Mathf.Min(key.z + 1 - minZ, maxZ - minZ - 1)];
						float d = data[Mathf.Min(key.x + 1 - minX, maxX - minX - 1)
							, Mathf.Min(key.z + 1 - minZ, maxZ - minZ - 1)];

						// Fraction along each cell edge where the value crosses Liquid: a 0, b 0.4
						// gives 0.5.
						float ВерхСторонаY
							= GetMiddlePoint(a
								, b
								, Liquid);
						float ПраваяСторонаY
							= GetMiddlePoint(b
								, d
								, Liquid);
						float НижняяСторонаY
							= GetMiddlePoint(c
								, d
								, Liquid);
						float ЛеваяСторонаY
							= GetMiddlePoint(a
								, c
								, Liquid);
						bool Верх
							= Inside(ВерхСторонаY);
						bool Право
							= Inside(ПраваяСторонаY);
						bool Низ
							= Inside(НижняяСторонаY);
						bool Лево
							= Inside(ЛеваяСторонаY);
						// A cell is outlined when the threshold crosses any of its four edges.
						if (Верх || Право || Низ || Лево)
						{
							Gizmos.DrawLine(new Vector3(key.x
								, key.y
								, key.z)
								, new Vector3(key.x + 1
									, key.y
									, key.z));

							Gizmos.DrawLine(new Vector3(key.x + 1
								, key.y
								, key.z)
								, new Vector3(key.x + 1
									, key.y
									, key.z + 1));

							Gizmos.DrawLine(new Vector3(key.x + 1
								, key.y
								, key.z + 1)
								, new Vector3(key.x
									, key.y
									, key.z + 1));

							Gizmos.DrawLine(new Vector3(key.x
								, key.y
								, key.z + 1)
								, new Vector3(key.x
									, key.y
									, key.z));
						}
					}
				}
			}
		}
		bool Inside(float value)
		{
			// Open interval: a crossing exactly on a corner is not counted. NaN from equal ends
			// also fails.
			return value > 0
				&& value < 1;
		}
		float GetMiddlePoint(float A, float B, float X)
		{
			return (X - A) / (B - A);
		}
		#endregion
		#endregion
		#region Специальные методы
		/// <summary>
		/// Метод получения объекта генерации
		/// </summary>
		/// <returns>Объект генерации</returns>
		public abstract GeneratorObject GetGeneratableObject();
		/// <summary>
		/// Метод отрисовки в редакторе
		/// </summary>
		public abstract void ShowGizmos();
		/// <summary>
		/// Генерация вектора
		/// </summary>
		/// <param name="x"> Координата x </param>
		/// <param name="y"> Координата y </param>
		/// <param name="z"> Координата z </param>
		/// <param name="rad"> Радиус </param>
		/// <returns> Вершина вектора </returns>
		protected Vector3 MakeVector(float x, float y, float z, float rad = 1)
		{
			// Points are given in generator space, scaled by rad, and mapped to world space.
			WrappedTransform t = GetGeneratableObject().transform;
            return t.LocalToWorld(new Vector3(x * rad, y * rad, z * rad));
        }
		/// <summary>
		/// Короткий Sinus
		/// </summary>
		/// <param name="angle"> Угол </param>
		/// <returns> Значение синуса </returns>
		protected float Sin(float angle)
		{
			return Mathf.Sin(angle * Mathf.Deg2Rad);
		}
		/// <summary>
		/// Короткий Cosinus
		/// </summary>
		/// <param name="angle"> Угол </param>
		/// <returns> Значение косинуса </returns>
		protected float Cos(float angle)
		{
			return Mathf.Cos(angle * Mathf.Deg2Rad);
		}
		#region Encapsulated classes or enums
		/// <summary>
		/// Набор типов отрисовки
		/// </summary>
		public enum AxisRender
		{
			AxisX,
			AxisY,
			AxisZ,
			NoAxis
		}
		#endregion
		#endregion
	}
}
