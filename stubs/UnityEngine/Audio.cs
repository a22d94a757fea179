// Stand-ins for Unity's AudioClip, AudioSource and Animator. Nothing is heard or animated: they keep
// their settings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public AudioClip() { }

		public float length { get; internal set; }
		public int frequency { get; internal set; } = 44100;
		public int channels { get; internal set; } = 1;

		/// A clip named after a file, its length read from a WAV header when there is one.
		internal static AudioClip FromBytes(string name, byte[] data)
		{
			AudioClip clip = new AudioClip { name = name };
			if (data != null && data.Length >= 44 && data[0] == 'R' && data[1] == 'I' && data[8] == 'W')
			{
				clip.channels = BitConverter.ToInt16(data, 22);
				clip.frequency = BitConverter.ToInt32(data, 24);
				int byteRate = BitConverter.ToInt32(data, 28);
				int dataSize = BitConverter.ToInt32(data, 40);
				clip.length = byteRate > 0 ? (float)dataSize / byteRate : 0f;
			}
			return clip;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public float spatialBlend { get; set; }

		/// <summary>
		/// Play and Pause do nothing in this stub, unlike Unity, where they start and pause
		/// playback of the clip.
		/// </summary>
		public void Play() { }
		public void Pause() { }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null)
			{
				return;
			}
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, Math.Max(clip.length, 0.01f));
		}
	}

	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters_ = new Dictionary<string, object>();

		public void SetFloat(string name, float value) { parameters_[name] = value; }
	}
}
