// Stand-ins for Unity's ParticleSystem and LineRenderer. Nothing is drawn: a particle system keeps
// its settings and play state and counts emitted particles; a line renderer keeps its points.
using System;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool playing_;
		bool paused_;
		readonly MainModule main_;
		readonly EmissionModule emission_;

		public ParticleSystem()
		{
			main_ = new MainModule();
			emission_ = new EmissionModule();
		}

		public bool isPlaying { get { return playing_ && !paused_; } }
		public bool isPaused { get { return paused_; } }
		public bool isStopped { get { return !playing_; } }
		public bool isEmitting { get { return isPlaying; } }
		public int particleCount { get; private set; }
		public float time { get; set; }
		public MainModule main { get { return main_; } }
		public EmissionModule emission { get { return emission_; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { playing_ = true; paused_ = false; }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { paused_ = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { playing_ = false; paused_ = false; particleCount = 0; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { particleCount = 0; }
		public void Emit(int count) { particleCount += Math.Max(0, count); }
		public void Simulate(float t) { time += t; }

		public sealed class MainModule
		{
			public MinMaxGradient startColor { get; set; } = Color.white;
			public MinMaxCurve startSize { get; set; } = 1f;
			public MinMaxCurve startSpeed { get; set; } = 5f;
			public MinMaxCurve startLifetime { get; set; } = 5f;
			public MinMaxCurve gravityModifier { get; set; } = 0f;
			public float duration { get; set; } = 5f;
			public bool loop { get; set; } = true;
			public bool playOnAwake { get; set; } = true;
			public int maxParticles { get; set; } = 1000;
			public ParticleSystemSimulationSpace simulationSpace { get; set; }
		}

		public sealed class EmissionModule
		{
			public bool enabled { get; set; } = true;
			public MinMaxCurve rateOverTime { get; set; } = 10f;
		}

		public struct MinMaxCurve
		{
			public float constant { get; set; }
			public float constantMin { get; set; }
			public float constantMax { get; set; }

			public MinMaxCurve(float constant) : this() { this.constant = constantMin = constantMax = constant; }
			public MinMaxCurve(float min, float max) : this() { constantMin = min; constantMax = max; constant = max; }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MinMaxGradient
		{
			public Color color { get; set; }

			public MinMaxGradient(Color color) : this() { this.color = color; }

			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}
	}

	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
		World = 1,
		Custom = 2
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
		public Mesh mesh { get; set; }
	}

	public sealed class LineRenderer : Renderer
	{
		Vector3[] positions_ = new Vector3[2];

		public bool useWorldSpace { get; set; } = true;
		public bool loop { get; set; }
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public float widthMultiplier { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;

		public int positionCount
		{
			get { return positions_.Length; }
			set { Array.Resize(ref positions_, Math.Max(0, value)); }
		}

		public void SetPosition(int index, Vector3 position) { positions_[index] = position; }
		public Vector3 GetPosition(int index) { return positions_[index]; }
		public void SetPositions(Vector3[] positions) { positions_ = (Vector3[])positions.Clone(); }
		public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, positions_.Length); Array.Copy(positions_, positions, n); return n; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}
}
