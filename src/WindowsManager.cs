/*
 * Shows and hides the game windows. Showing a window closes the others of its exclusive group,
 * brings its panel to the front and asks for the cursor; hiding gives the cursor vote back. When
 * a toggle leaves no window open, AllWindowsClosed is raised. The in-game menu is built on its
 * first toggle.
 */
using System;
using System.Collections.Generic;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft;

public class WindowsManager : Singleton
{
	private readonly List<GameWindow> openWindows_ = new List<GameWindow>();
	private InGameMenu inGameMenu_;
	private int topDepth_ = 100;

	public event Action AllWindowsClosed;

	public void ToggleWindow(GameWindow window)
	{
		if (window.Visible)
		{
			Hide(window);
		}
		else
		{
			if (window.ExclusiveGroup != 0)
			{
				foreach (var other in openWindows_.ToArray())
				{
					if (other.ExclusiveGroup == window.ExclusiveGroup)
					{
						Hide(other);
					}
				}
			}
			Show(window);
		}

		if (openWindows_.Count == 0 && AllWindowsClosed != null)
		{
			AllWindowsClosed();
		}
	}

	public void ToggleInGameMenu()
	{
		if (inGameMenu_ == null)
		{
			inGameMenu_ = new InGameMenu();
		}
		ToggleWindow(inGameMenu_);
	}

	private void Show(GameWindow window)
	{
		openWindows_.Add(window);
		if (window.hierarchy != null)
		{
			window.hierarchy.panel.depth = ++topDepth_;
		}
		SingletonManager.Get<CursorManager>().SetVisiblePlease(window, true);
		window.SetVisible(true);
	}

	private void Hide(GameWindow window)
	{
		openWindows_.Remove(window);
		SingletonManager.Get<CursorManager>().SetVisiblePlease(window, false);
		window.SetVisible(false);
	}

	/// <summary>
	/// The windows go with the state's UI root; their cursor votes are withdrawn here.
	/// </summary>
	public override void Dispose()
	{
		foreach (var window in openWindows_)
		{
			SingletonManager.Get<CursorManager>().SetVisiblePlease(window, false);
		}
		openWindows_.Clear();
		inGameMenu_ = null;
	}
}
