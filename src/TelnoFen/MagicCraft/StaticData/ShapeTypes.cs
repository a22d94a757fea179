/*
 * Values of object_models.type_id that mark an island object as a storage crystal or a portal.
 */
namespace TelnoFen.MagicCraft.StaticData
{
	public static class ShapeTypes
	{
		public const int CRYSTAL = 1;
		public const int PORTAL = 2;
	}
}
