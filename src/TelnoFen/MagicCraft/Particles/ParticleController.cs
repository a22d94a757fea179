/*
 * Block debris: one particle system drawn with the voxel atlas material. Emit throws a burst at a
 * point, textured with the atlas cell at atlasUv; a big burst (a block broken) has more and larger
 * pieces than a hit.
 */
using System;
using UnityEngine;

namespace TelnoFen.MagicCraft.Particles
{
	public class ParticleController : IDisposable
	{
		private const int smallCount_ = 4;
		private const int bigCount_ = 16;

		private readonly GameObject gameObject_;
		private readonly ParticleSystem particleSystem_;
		private readonly Material material_;

		public ParticleController(Material atlasMaterial, Vector2 uvSize)
		{
			gameObject_ = new GameObject("Particles");
			particleSystem_ = gameObject_.AddComponent<ParticleSystem>();
			var main = particleSystem_.main;
			main.loop = false;
			main.playOnAwake = false;
			main.startLifetime = 1f;
			main.startSpeed = 2f;
			main.gravityModifier = 1f;
			main.simulationSpace = ParticleSystemSimulationSpace.World;

			material_ = atlasMaterial != null ? new Material(atlasMaterial) : null;
			if (material_ != null)
				material_.mainTextureScale = uvSize;
			gameObject_.AddComponent<ParticleSystemRenderer>().sharedMaterial = material_;
		}

		public void Emit(Vector3 point, bool big, Vector2 atlasUv)
		{
			gameObject_.transform.position = point;
			if (material_ != null)
				material_.mainTextureOffset = atlasUv;
			var main = particleSystem_.main;
			main.startSize = big ? 0.15f : 0.08f;
			particleSystem_.Emit(big ? bigCount_ : smallCount_);
		}

		public void Dispose()
		{
			UnityEngine.Object.Destroy(gameObject_);
		}
	}
}
