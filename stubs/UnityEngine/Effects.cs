// Stand-ins for Unity's ParticleSystem and ParticleSystemRenderer. Nothing is drawn: a particle
// system keeps its settings and counts emitted particles.
using System;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		readonly MainModule main_;

		public ParticleSystem()
		{
			main_ = new MainModule();
		}
		public int particleCount { get; private set; }
		public MainModule main { get { return main_; } }
		/// <summary>
		/// Emit only adds to particleCount, which never falls in this stub. In Unity, emitted
		/// particles die after their lifetime and the count drops.
		/// </summary>
		public void Emit(int count) { particleCount += Math.Max(0, count); }

		public sealed class MainModule
		{
			public MinMaxCurve startSize { get; set; } = 1f;
			public MinMaxCurve startSpeed { get; set; } = 5f;
			public MinMaxCurve startLifetime { get; set; } = 5f;
			public MinMaxCurve gravityModifier { get; set; } = 0f;
			public bool loop { get; set; } = true;
			public bool playOnAwake { get; set; } = true;
			public ParticleSystemSimulationSpace simulationSpace { get; set; }
		}

		public struct MinMaxCurve
		{
			public float constant { get; set; }
			public float constantMin { get; set; }
			public float constantMax { get; set; }

			public MinMaxCurve(float constant) : this() { this.constant = constantMin = constantMax = constant; }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}
	}

	public enum ParticleSystemSimulationSpace
	{
		World = 1
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}
}
