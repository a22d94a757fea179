/*
 * Fixed 32768-byte buffer, pooled by VoxelChunk as its voxel map.
 */
namespace TelnoFen.VoxelEngine
{
    public class VoxelByteArray
    {
        public byte[] data;

        public VoxelByteArray()
        {
            data = new byte[32768];
        }

        public byte this[int index]
        {
            set
            {
                data[index] = value;
            }
            get
            {
                // Reads outside the buffer return 0, while the setter has no bounds check, so an
                // out-of-range write throws IndexOutOfRangeException.
                if (index < 0 || index >= data.Length)
                {
                    return 0;
                }
                else
                {
                    return data[index];
                }
            }
        }

        public void Clear()
        {
            for (int i = 0; i < data.Length; ++i)
            {
                // Resets the buffer to 1 at every index whose remainder modulo 8 is 3 (3, 11, 19
                // …) and to 0 everywhere else.
                data[i] = (byte)((i % 8 == 3 ? 1 : 0));
            }
        }
    }
}
