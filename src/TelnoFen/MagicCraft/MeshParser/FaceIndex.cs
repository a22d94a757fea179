/*
 * Groups three int indices, ver, nor and tex, for one face entry.
 */
namespace TelnoFen.MagicCraft.MeshParser
{
	public struct FaceIndex
	{
		public int ver;
		public int nor;
		public int tex;
	}
}
