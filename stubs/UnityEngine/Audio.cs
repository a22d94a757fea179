// Stand-ins for Unity's AudioClip, AudioSource and Animator. Nothing is heard or animated: they keep
// their settings, and a source knows whether it is playing from its clip's length and Time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public AudioClip() { }

		public float length { get; internal set; }
		public int samples { get { return (int)(length * frequency); } }
		public int frequency { get; internal set; } = 44100;
		public int channels { get; internal set; } = 1;
		public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency, channels = channels, frequency = frequency };
		}

		public bool LoadAudioData() { return true; }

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

	public enum AudioDataLoadState
	{
		Unloaded = 0,
		Loading = 1,
		Loaded = 2,
		Failed = 3
	}

	public enum AudioType
	{
		UNKNOWN = 0,
		OGGVORBIS = 14,
		WAV = 20,
		MPEG = 13
	}

	public sealed class AudioSource : Behaviour
	{
		bool playing_;
		float startedAt_;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float spatialBlend { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;

		public bool isPlaying
		{
			get { return playing_ && clip != null && (loop || Time.time - startedAt_ < clip.length); }
		}

		public float time
		{
			get { return playing_ && clip != null && clip.length > 0f ? (Time.time - startedAt_) % clip.length : 0f; }
			set { startedAt_ = Time.time - value; }
		}

		public void Play() { playing_ = true; startedAt_ = Time.time; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); startedAt_ += delay; }
		public void Stop() { playing_ = false; }
		public void Pause() { playing_ = false; }
		public void UnPause() { playing_ = true; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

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

		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public string playingState { get; private set; }

		T Get<T>(string name)
		{
			object v;
			return parameters_.TryGetValue(name, out v) && v is T ? (T)v : default(T);
		}

		public void SetFloat(string name, float value) { parameters_[name] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { parameters_[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetBool(string name, bool value) { parameters_[name] = value; }
		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetInteger(string name, int value) { parameters_[name] = value; }
		public int GetInteger(string name) { return Get<int>(name); }
		public void SetTrigger(string name) { parameters_[name] = true; }
		public void ResetTrigger(string name) { parameters_.Remove(name); }
		public void Play(string stateName) { playingState = stateName; }
		public void Play(string stateName, int layer) { playingState = stateName; }
		public void Play(string stateName, int layer, float normalizedTime) { playingState = stateName; }
		public void CrossFade(string stateName, float transitionDuration) { playingState = stateName; }
		public static int StringToHash(string name) { return name.GetHashCode(); }
	}
}
