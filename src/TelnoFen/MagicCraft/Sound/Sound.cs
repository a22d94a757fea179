/*
 * Loads one file from the sounds folder under the data path in two steps. UpdateData starts the
 * WWW request, and UpdateData2 takes the clip from it, so UpdateData must run first.
 */
using UnityEngine;

using TelnoFen.Infrastructure;
using TelnoFen.Infrastructure.FileSystem;

namespace TelnoFen.MagicCraft.Sound {
	public class Sound {
		public string name;
		public string filename;

		public FileHolder fileHolder;

		public AudioClip clip { get; private set; }

		private WWW www;

		public void UpdateData () {
			clip = new AudioClip();
			string path = "file:///" + Application.dataPath + "/sounds/" + filename;
			www = new WWW(path);
			Log.Warning("UpdateData at "+ path);
		}

		public void UpdateData2 () {
			clip = www.GetAudioClip(false, false);
			Log.Temp("clip.length "+ clip.length);
		}
	}
}
