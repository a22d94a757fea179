/*
 * Reorders the first six entries of a per-side array in place, choosing one row of the indexes
 * table for each rotation code.
 */
namespace TelnoFen.VoxelEngine
{
	public class ArrayRotator<T>
	{
		/// <summary>
		/// One row per rotation code; entry k of a row names which input slot is copied into slot
		/// k.
		/// </summary>
		public readonly static byte[][] indexes = new[]
			{
				new byte[]{
					0, 1, 2, 3, 4, 5
				},
				new byte[]{
					5, 4, 2, 3, 0, 1
				},
				new byte[]{
					1, 0, 2, 3, 5, 4
				},
				new byte[]{
					4, 5, 2, 3, 1, 0
				},

				new byte[]{
					2, 3, 1, 0, 4, 5
				},
				new byte[]{
					5, 4, 1, 0, 2, 3
				},
				new byte[]{
					3, 2, 1 ,0 ,5, 4
				},
				new byte[]{
					4, 5, 1, 0, 3, 2
				},

				new byte[]{
					2, 3, 4, 5, 0, 1
				},
				new byte[]{
					1, 0, 4, 5, 2, 3
				},
				new byte[]{
					3, 2, 4, 5, 1, 0
				},
				new byte[]{
					0, 1, 4, 5, 3, 2
				},

				new byte[]{
					2, 3, 0, 1, 5, 4
				},
				new byte[]{
					4, 5, 0, 1, 2, 3
				},
				new byte[]{
					3, 2, 0, 1, 4, 5
				},
				new byte[]{
					5, 4, 0, 1, 3, 2
				},

				new byte[]{
					2, 3, 5, 4, 1, 0
				},
				new byte[]{
					0, 1, 5, 4, 2, 3
				},
				new byte[]{
					3, 2, 5, 4, 0, 1
				},
				new byte[]{
					1, 0, 5, 4, 3, 2
				},

				new byte[]{
					0, 1, 3, 2, 5, 4
				},
				new byte[]{
					4, 5, 3, 2, 0, 1
				},
				new byte[]{
					1, 0, 3, 2, 4, 5
				},
				new byte[]{
					5, 4, 3, 2, 1, 0
				},
			};

		public static T[] Rotate(byte rotation, T[] input)
		{
			// Arrays shorter than six entries are not rotated, and null is returned instead.
			if (input.Length < 6)
			{
				return null;
			}
			byte[] index;
			// Codes past the end of the table fall back to row 0.
			if (rotation < indexes.Length)
			{
				index = indexes[rotation];
			}
			else
			{
				index = indexes[0];
			}
			// All six values are read before any is written, because writing in place while still
			// reading would pick up entries that were already moved; the same array is then
			// returned.
			var up = input[index[0]];
			var down = input[index[1]];
			var left = input[index[2]];
			var right = input[index[3]];
			var front = input[index[4]];
			var back = input[index[5]];

			input[0] = up;
			input[1] = down;
			input[2] = left;
			input[3] = right;
			input[4] = front;
			input[5] = back;

			return input;
		}
	}
}
