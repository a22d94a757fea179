/*
 * The island's visual effects. InitParticleSystem runs once the voxel materials exist and makes
 * the particle controller that throws block debris.
 */
using TelnoFen.MagicCraft.Particles;
using TelnoFen.VoxelEngine;

namespace TelnoFen.FX
{
	public class FXManager : Singleton
	{
		public ParticleController ParticleController { get; private set; }

		public void InitParticleSystem()
		{
			VoxelManager voxelManager;
			SingletonManager.Get(out voxelManager);
			ParticleController = new ParticleController(voxelManager.Settings.VoxelMaterial, voxelManager.Settings.uvSize);
		}

		public override void Dispose()
		{
			if (ParticleController != null)
				ParticleController.Dispose();
		}
	}
}
