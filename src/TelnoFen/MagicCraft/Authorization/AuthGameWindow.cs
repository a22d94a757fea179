/*
 * Base of the sign-in windows. Each builds its frame at once, so its content can be built into
 * conteiner before SetContent, and all share one exclusive group: opening the next step closes
 * the previous one. Start runs the step; ReportCompleted tells the auth flow the step is done and
 * leaves closing to whoever shows next.
 */
using System;
using UnityEngine;
using TelnoFen.Infrastructure;

namespace TelnoFen.MagicCraft.Authorization
{
	public abstract class AuthGameWindow : GameWindow
	{
		private const int AuthWindowsGroup = 2;

		protected PrefabsManager prefabsManager;
		protected SessionManager sessionManager;
		/// <summary>
		/// The frame's container, the parent of the window's content.
		/// </summary>
		protected GameObject conteiner;

		public event EventHandler Completed;

		protected AuthGameWindow()
			: base(true, true)
		{
			exclusiveGroup = AuthWindowsGroup;

			SingletonManager.Get(out prefabsManager);
			SingletonManager.Get(out sessionManager);

			prefabsManager.Load(PrefabHolders.NGuiAuthPrefabHolder);
			conteiner = BuildFrame().container.gameObject;
		}

		public abstract void Start();

		protected void ReportCompleted()
		{
			if (Completed != null)
			{
				Completed(this, EventArgs.Empty);
			}
		}

		protected void Open()
		{
			if (!Visible)
			{
				SingletonManager.Get<WindowsManager>().ToggleWindow(this);
			}
		}
	}
}
