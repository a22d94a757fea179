/*
 * Base of every window that WindowsManager shows and hides. A window that has content sits in a
 * frame built from the UIWindow prefab on first SetContent: its content goes under the frame's
 * container, the close button and the drop surface show as the constructor asks, and the frame's
 * widget depths and panel transform are remembered so each showing starts from them. Windows
 * without content (the HUD, the window managers) only track Visible.
 */
using System;
using UnityEngine;
using TelnoFen.Infrastructure;

namespace TelnoFen.MagicCraft
{
	public class GameWindow
	{
		public UIWidget[] widgets = new UIWidget[0];
		public BasicWindowHierarchy hierarchy;

		/// <summary>
		/// Windows with the same nonzero group close each other when shown.
		/// </summary>
		protected int exclusiveGroup;

		protected event EventHandler<BoolEventArguments> ViewChanged;

		public bool Visible { get; private set; }

		private readonly bool closeButton_;
		private readonly bool dropSurface_;
		private readonly GameWindowMemento memento_ = new GameWindowMemento();

		public GameWindow(bool closeButton, bool dropSurface)
		{
			closeButton_ = closeButton;
			dropSurface_ = dropSurface;
		}

		internal int ExclusiveGroup { get { return exclusiveGroup; } }

		/// <summary>
		/// Puts the content into the frame. envelop lets the frame's envelope fit the content;
		/// center moves the content to the middle of the container.
		/// </summary>
		protected void SetContent(Transform content, bool envelop, bool center)
		{
			BuildFrame();
			hierarchy.gameObject.SetActive(true);

			SetParent(content, hierarchy.container.transform);
			if (center)
			{
				content.localPosition = Vector3.zero;
			}
			hierarchy.envelopContent.enabled = envelop;

			widgets = hierarchy.gameObject.GetComponentsInChildren<UIWidget>();
			memento_.Read(this);

			hierarchy.gameObject.SetActive(Visible);
		}

		/// <summary>
		/// Builds the frame once, hidden while the window is.
		/// </summary>
		protected BasicWindowHierarchy BuildFrame()
		{
			if (hierarchy == null)
			{
				PrefabsManager prefabsManager;
				NGUIManager nguiManager;
				SingletonManager.Get(out prefabsManager);
				SingletonManager.Get(out nguiManager);

				prefabsManager.Load(PrefabHolders.NGuiBasePrefabsHolder);
				hierarchy = prefabsManager.InstantiateNGUIIn<BasicWindowHierarchy>(PrefabNamesNGUI.UIWindow, nguiManager.UiRoot.gameObject);
				hierarchy.gameObject.name = GetType().Name;

				hierarchy.closeButtonWidget.gameObject.SetActive(closeButton_);
				hierarchy.closeButton.gameObject.SetActive(closeButton_);
				hierarchy.dropSurface.gameObject.SetActive(dropSurface_);
				EventDelegate.Set(hierarchy.closeButton.onClick, Close);

				hierarchy.gameObject.SetActive(Visible);
			}
			return hierarchy;
		}

		private void Close()
		{
			if (Visible)
			{
				SingletonManager.Get<WindowsManager>().ToggleWindow(this);
			}
		}

		/// <summary>
		/// Called by WindowsManager only.
		/// </summary>
		internal void SetVisible(bool visible)
		{
			if (Visible == visible)
			{
				return;
			}

			Visible = visible;
			if (hierarchy != null)
			{
				if (visible && memento_.initialDepths != null)
				{
					for (int i = 0; i < widgets.Length; i++)
					{
						widgets[i].depth = memento_.initialDepths[i];
					}
					hierarchy.panel.transform.localPosition = memento_.position;
					hierarchy.panel.transform.localScale = memento_.scale;
				}
				hierarchy.gameObject.SetActive(visible);
			}

			if (ViewChanged != null)
			{
				ViewChanged(this, new BoolEventArguments(visible));
			}
		}

		public virtual void Clear() { }

		public static void SetParent(Transform child, Transform parent)
		{
			child.SetParent(parent, false);
		}
	}
}
