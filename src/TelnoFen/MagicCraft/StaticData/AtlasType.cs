/*
 * Ids of the atlases rows (ContentMap.Atlases) that the code loads by name.
 */
namespace TelnoFen.MagicCraft.StaticData
{
	public enum AtlasType
	{
		Icons = 1
	}
}
