/*
 * Shows a progress bar on the UI root while a QueueObserver's tasks run, its label giving the
 * percentage, and removes it when they are done. It subscribes itself, so the caller need not
 * keep it.
 */
using System;
using UnityEngine;

namespace TelnoFen.Infrastructure
{
	public class Preloader
	{
		readonly GameObject bar_;
		readonly UILabel label_;

		public Preloader(QueueObserver observer)
		{
			NGUIManager nguiManager;
			PrefabsManager prefabsManager;
			SingletonManager.Get(out nguiManager);
			SingletonManager.Get(out prefabsManager);

			bar_ = prefabsManager.InstantiateNGUIIn<Transform>(PrefabNamesNGUI.UIProgressBar, nguiManager.UiRoot.gameObject).gameObject;
			label_ = bar_.GetComponentInChildren<UILabel>();
			label_.text = "0%";

			observer.Progressed += HandleProgressed;
			observer.Completed += HandleCompleted;
		}

		void HandleProgressed(object sender, ProgressEventArguments e)
		{
			if (label_ != null)
				label_.text = string.Format("{0}%", (int)(e.Progress * 100));
		}

		void HandleCompleted(object sender, EventArgs e)
		{
			if (bar_ != null)
				UnityEngine.Object.Destroy(bar_);
		}
	}
}
