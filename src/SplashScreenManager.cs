/*
 * Shows and hides a full-screen splash widget and sends message dialogs through a single
 * DialogWindow that is created on first use. Init fetches the prefab and NGUI managers and drops
 * any earlier dialog window. The splash widget is built under the UI root on the first
 * ShowSplashScreen call, and after that it is only switched on and off.
 */
using TelnoFen.Infrastructure;
using UnityEngine;

/// <summary>
/// Класс отображается при загрузке клиента.
/// </summary>
public class SplashScreenManager : Singleton
{
	private PrefabsManager prefabsManager_;
	private NGUIManager nguiManager_;
	private DialogWindow dialogWindow_;

	public override bool AllowReinitialization { get { return true; } }

	public UIWidget SplashScreen { get; private set; }

	public override void Init()
	{
		SingletonManager.Get(out prefabsManager_);
		SingletonManager.Get(out nguiManager_);
		// Clearing the window here makes the next message call build a fresh DialogWindow after
		// each Init.
		dialogWindow_ = null;
	}

	public void HideSplashScreen()
	{
		// Before the first ShowSplashScreen there is no widget, so hiding does nothing.
		if (SplashScreen != null)
		{
			SplashScreen.gameObject.SetActive(false);
		}
	}

	public void ShowSplashScreen()
	{
		// The prefab is loaded and the widget created only once; later calls reuse the same
		// widget.
		if (SplashScreen == null)
		{
			prefabsManager_.Load(PrefabHolders.SplashScreen);
			SplashScreen = prefabsManager_.InstantiateNGUIIn<UIWidget>(PrefabNamesNGUI.SplashScreen, nguiManager_.UiRoot.gameObject);
			// All four offsets are zero, so the splash is anchored flush to the UI root's edges
			// and covers it.
			SplashScreen.SetAnchor(nguiManager_.UiRoot.gameObject, 0, 0, 0, 0);
		}
		SplashScreen.gameObject.SetActive(true);
	}

	public void ShowDialogueMessage(string message, EventDelegate.Callback okHandler = null, string confirmation = "ok", string cancel = "cancel")
	{
		if (dialogWindow_ == null)
		{
			dialogWindow_ = new DialogWindow();
		}
		// The stack trace goes into the log so the caller that raised the dialog can be found.
		Log.Info("ShowDialogueMessage {0}\n{1}", message, System.Environment.StackTrace);
		dialogWindow_.ShowDialogueMessage(okHandler, message, confirmation, cancel);
	}

	public void ShowMessage(string message, EventDelegate.Callback okHandler = null, string confirmation = "ok")
	{
		if (dialogWindow_ == null)
		{
			dialogWindow_ = new DialogWindow();
		}
		Log.Info("ShowMessage {0}\n{1}", message, System.Environment.StackTrace);
		dialogWindow_.ShowMessage(okHandler, message, confirmation);
	}
}
