/*
 * An immutable record of one building: its reference, its type and its x, y, z position, all set
 * by the constructor.
 */
namespace TelnoFen.MagicCraft.Models
{
    public class BuildingModel
    {
        public BuildingModel(string buildingRef, int buildingType, int x, int y, int z)
        {
            BuildingRef = buildingRef;
            BuildingType = buildingType;
            X = x;
            Y = y;
            Z = z;
        }

        public string BuildingRef { get; private set; }
        public int BuildingType { get; private set; }
        public int X { get; private set; }
        public int Y { get; private set; }
        public int Z { get; private set; }
    }
}
