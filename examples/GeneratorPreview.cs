// The editor's part for the voxel generators: creates the box, cave and flat-area components, lets a frame run
// their Update, asks them to draw their gizmos, and prints each region and what was drawn.
// Run from the repository's root: dotnet run examples/GeneratorPreview.cs
#:project ../src/MagicCraft.csproj
using System;
using TelnoFen.VoxelGenerator.GenerationComponents;
using UnityEngine;

var box = new GameObject("box").AddComponent<BoxGeneratorBehaviour>();
box.Box.SizeX = 6; box.Box.SizeY = 4; box.Box.SizeZ = 8;
var cave = new GameObject("cave").AddComponent<CaveGeneratorBehaviour>();
cave.transform.position = new Vector3(20, 10, 0);
cave.Cave.Radius = 5; cave.Cave.Bevel = 2;
var flat = new GameObject("flat").AddComponent<FlatAreaGeneratorBehaviour>();
flat.transform.position = new Vector3(0, 30, 40);

foreach (GeneratorBehaviour generator in new GeneratorBehaviour[] { box, cave, flat })
{
	generator.ShowPreview = true;
	generator.PreviewSize = 4;
}
Engine.Frame(1f / 30);
Engine.DrawGizmos(selected: true);

foreach (GeneratorBehaviour generator in new GeneratorBehaviour[] { box, cave, flat })
{
	var region = generator.GetGeneratableObject().region;
	Console.WriteLine("{0}: region {1} .. {2}", generator.name, region.min, region.max);
}
Console.WriteLine("drawn: {0} gizmos, the first ones:", Gizmos.Drawn.Count);
foreach (string line in Gizmos.Drawn.GetRange(0, Math.Min(5, Gizmos.Drawn.Count)))
	Console.WriteLine("  " + line);
