/*
 * A named list of sounds that returns one member's clip, either by list index or at random. The
 * constants are group ids.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelnoFen.MagicCraft.Sound {
	public class SoundGroup {
		public const int Ambient = 0;
		public const int Hit = 1;
		public const int HitStone = 2;

		public string name;
		public List<Sound> sounds;

		public SoundGroup () {
			sounds = new List<Sound>();
		}

		public AudioClip GetClip (int index) {
			Sound sound = sounds[index];
			return sound == null ? null : sound.clip;
		}

		public AudioClip GetRandomClip () {
			// The int overload excludes the upper bound, so the index runs from 0 to Count-1. An
			// empty list gives 0, and the lookup then throws.
			int index = Random.Range(0, sounds.Count);
			Sound sound = sounds[index];
			return sound.clip;
		}

	}
}
