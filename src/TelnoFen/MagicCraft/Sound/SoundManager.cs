/*
 * Owns the game's audio: a looping music source that crossfades between ambient clips, and
 * one-shot effects picked from sound groups. Init builds the sounds and groups from ContentMap and
 * queues each file's load and clip fetch. SetAmbient picks the next track and replays a tween that
 * fades the music out, swaps the clip through SwitchAmbient, and fades back in.
 */
using System.Collections.Generic;

using UnityEngine;

using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Content;
using TelnoFen.Infrastructure.FileSystem;
using TelnoFen.ShapeEngine;
using DG.Tweening;

namespace TelnoFen.MagicCraft.Sound {

	public class SoundManager : Singleton {

		public Dictionary<int, Sound> sounds;
		public Dictionary<int, SoundGroup> groups;

		public GameObject gameObject { get; private set; }

		public float EffectsVolume = 0.8f;
		public float MusicVolume = 0.5f;

		/// <summary>
		/// While true, Init returns before loading anything, so both dictionaries stay empty.
		/// </summary>
		public static bool DEBUG = true;

		private AudioSource audioSource;

		private Sequence SwitchBaseMusic;
		private float CurrentVolume;

		private FilesManager filesManager_;

		private QueueManager queueManager_;

		/// <summary>
		/// SwitchAmbient sets this once the clip has been swapped; SetAmbient clears it after each
		/// replay.
		/// </summary>
		private bool switched;
		private int nextAmbient;

		public SoundManager () {
			gameObject = new GameObject("SoundManager");

			sounds = new Dictionary<int, Sound>();
			groups = new Dictionary<int, SoundGroup>();

			SingletonManager.Get(out this.filesManager_);
			SingletonManager.Get(out this.queueManager_);

			InitAmbient();
		}


		public void InitAmbient () {
			audioSource = gameObject.AddComponent<AudioSource>();
			audioSource.spatialBlend = 0;
			audioSource.loop = true;

			// Each half lasts 5 seconds: fade out from 0 to 5, swap at 5, fade in from 5 to 10.
			var duration = 5;

			SwitchBaseMusic = DOTween.Sequence();
			// With auto-kill off, the finished sequence survives and SetAmbient can rewind and
			// replay it.
			SwitchBaseMusic.SetAutoKill(false);

			audioSource.volume = MusicVolume;

			SwitchBaseMusic.Insert(0.0f, DOTween.To(() => {
				return CurrentVolume;
			}, (v) => {
				CurrentVolume = v;
				audioSource.volume = v * MusicVolume;
			}, 0.0f, duration).SetEase(Ease.InOutQuad));
			SwitchBaseMusic.InsertCallback(duration, SwitchAmbient);
			SwitchBaseMusic.Insert(duration, DOTween.To(() => {
				return CurrentVolume;
			}, (v) => {
				CurrentVolume = v;
				audioSource.volume = v * MusicVolume;
			}, 1.0f, duration).SetEase(Ease.InOutQuad));
			SwitchBaseMusic.SetLoops(1);

		}

		public void SetAmbient () {

			var group = groups[SoundGroup.Ambient];
			nextAmbient = Random.Range(0, group.sounds.Count);

			// If the running crossfade has already swapped, it restarts from the fade-out. If the
			// swap is still ahead, it keeps going and the swap picks up the new nextAmbient.
			if (SwitchBaseMusic.IsPlaying()){
				if (switched) {
					SwitchBaseMusic.Rewind(true);
				}
			} else {
				SwitchBaseMusic.Rewind(true);
			}
			SwitchBaseMusic.Play();
			switched = false;
		}

		public void SetAmbient (int soundId) {

			nextAmbient = soundId;

			if (SwitchBaseMusic.IsPlaying()){
				if (switched) {
					SwitchBaseMusic.Rewind(true);
				}
			} else {
				SwitchBaseMusic.Rewind(true);
			}
			SwitchBaseMusic.Play();
			switched = false;

		}

		private void SwitchAmbient () {

			switched = true;
			try {
				var group = groups[SoundGroup.Ambient];
				// The modulo wraps an id given to SetAmbient(int); for example, 7 with 3 clips
				// plays index 1. An empty group divides by zero, and the catch pauses the music.
				nextAmbient %= group.sounds.Count;
				audioSource.clip = group.GetClip(nextAmbient);
				audioSource.Play();
				Log.Temp("SwitchAmbient to "+ audioSource.clip.name);
			} catch {
				audioSource.Pause();
			}
		}


		public override void Init () {
			if (DEBUG) return;
			
			if (ContentMap.Sounds == null) return;

			SoundsEntries entry;
			SoundGroupsEntries groupEntry;
			SoundGroupLinksEntries linkEntry;

			var queue = queueManager_.AddUnityThreadQueue();

			Sound sound;
			foreach (var tuple in ContentMap.Sounds) {

				sound = new Sound();
				entry = tuple.Value;
				sound.name = entry.title;
				sound.filename = entry.filename;

				sound.fileHolder = filesManager_.AddLoadBundleTask(entry.GetFullnamePath(), queue, true);

				queueManager_.AddTask(sound.UpdateData, queue);

				sounds.Add(entry.id, sound);
			}

			SoundGroup group;
			foreach (var tuple in ContentMap.SoundGroups) {
				group = new SoundGroup();
				groupEntry = tuple.Value;
				group.name = groupEntry.title;

				groups.Add(groupEntry.id, group);
			}

			foreach (var tuple in ContentMap.SoundGroupLinks) {
				linkEntry = tuple.Value;
				try {
					// A missing group or sound id throws. The error is logged and that link is
					// skipped, so the other links still apply.
					groups[linkEntry.group_id].sounds.Add(sounds[linkEntry.sound_id]);
				} catch (System.Exception ex) {
					Log.Warning(string.Format("Cant link sound {0} into group {1}\n\n{2}\n{3}", linkEntry.sound_id, linkEntry.group_id, ex.Message, ex.StackTrace));
				}
			}

			// UpdateData2 is queued only after every sound's UpdateData.
			foreach (var tuple in sounds) {
				queueManager_.AddTask(tuple.Value.UpdateData2, queue);
			}

		}

		/// <summary>
		/// Errors such as an unknown group id or an empty group are caught, and nothing plays.
		/// </summary>
		public void PlaySound (Vector3 position, int groupId, float Volume = 1f) {
			try {
				var group = groups[groupId];
				AudioClip clip = group.GetRandomClip();
				if (clip != null) {
					AudioSource.PlayClipAtPoint(clip, position, Volume * EffectsVolume);
				}
			} catch {
			}
		}

		public void PlaySound (Vector3 position, int groupId, int soundId, float Volume = 1f) {
			try {
				var group = groups[groupId];
				// soundId is an index into the group's list, not a key of the sounds dictionary.
				AudioClip clip = group.GetClip(soundId);
				if (clip != null) {
					AudioSource.PlayClipAtPoint(clip, position, Volume * EffectsVolume);
				}
			} catch {
			}
		}

	}
}
