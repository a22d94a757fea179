/*
 * Keeps a window's subwindows by id and shows one at a time. The last shown id is remembered, so
 * a window that is shown again can reopen the same subwindow.
 */
using System.Collections.Generic;

namespace TelnoFen.MagicCraft
{
	public class SubwindowManager
	{
		private readonly Dictionary<int, GameSubwindow> subwindows_ = new Dictionary<int, GameSubwindow>();

		public int CurrentSubwindowId { get; private set; }

		/// <summary>
		/// A subwindow starts hidden, as its Visible flag says.
		/// </summary>
		public void Add(int id, GameSubwindow subwindow)
		{
			subwindows_[id] = subwindow;
			subwindow.container.SetActive(subwindow.Visible);
		}

		public void ShowSubwindow(int id)
		{
			CurrentSubwindowId = id;
			ShowCurrentSubwindow();
		}

		public void ShowCurrentSubwindow()
		{
			foreach (var pair in subwindows_)
			{
				if (pair.Key != CurrentSubwindowId)
				{
					pair.Value.UpdateVisibility(false);
				}
			}
			subwindows_[CurrentSubwindowId].UpdateVisibility(true);
		}

		public void HideAllSubwindows()
		{
			foreach (var subwindow in subwindows_.Values)
			{
				subwindow.UpdateVisibility(false);
			}
		}
	}
}
