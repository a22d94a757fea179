// Stand-in for Unity's AnimationCurve and Keyframe: keys with Hermite interpolation between them
// (tangents 0 when not given, as Unity's Keyframe(time, value) constructor sets them).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] keys_;

		public AnimationCurve(params Keyframe[] keys)
		{
			keys_ = (Keyframe[])(keys ?? new Keyframe[0]).Clone();
			Array.Sort(keys_, (a, b) => a.time.CompareTo(b.time));
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])keys_.Clone(); }
			set { keys_ = (Keyframe[])value.Clone(); Array.Sort(keys_, (a, b) => a.time.CompareTo(b.time)); }
		}

		public float Evaluate(float time)
		{
			if (keys_.Length == 0)
			{
				return 0f;
			}
			// Times outside the keys always clamp to the end values here, because this stub has no
			// preWrapMode or postWrapMode, which in Unity can loop or ping-pong the curve.
			if (time <= keys_[0].time)
			{
				return keys_[0].value;
			}
			Keyframe last = keys_[keys_.Length - 1];
			if (time >= last.time)
			{
				return last.value;
			}
			int i = 1;
			while (keys_[i].time < time)
			{
				i++;
			}
			Keyframe k0 = keys_[i - 1], k1 = keys_[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			float t = (time - k0.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}
	}
}
