/*
 * Builds a vertical NGUI button list inside a game window and routes each click to a setting
 * change, a confirmation dialog or a game-state load. The constructor reads the fullscreen flag
 * and saved user settings, applies the saved SSAO choice to the camera, creates buttons through
 * Add and labels them through RefreshTitles. Each click runs ExecuteCode for the item's code and
 * then RefreshTitles, so toggle labels show the new state. Logout and Restart act only through the
 * dialog's confirm callback, and Login finishes when the auth manager raises Completed.
 */
using System;
using System.Collections.Generic;
using TelnoFen.MagicCraft.GameStates;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Diagnostics;
using TelnoFen.MagicCraft.Content;

namespace TelnoFen.MagicCraft
{
    public class InGameMenu : GameWindow
	{
		/// <summary>
		/// Fullscreen state shown on the toggle label; set from Screen.fullScreen at construction
		/// and updated only by ToggleFullscreen.
		/// </summary>
		bool isFullScreen = false;

		TelnoFen.Infrastructure.PrefabsManager prefabsManager_;
		/// <summary>
		/// Keyed by the code each item was added with; HandleLoginCompleted later changes an item's
		/// code but never its key.
		/// </summary>
		Dictionary<InGameMenuItemCode, InGameMenuItem> items_;
		UIButton toggleButton_;

		TelnoFen.Infrastructure.CameraManager cameraManager_;
		TelnoFen.Infrastructure.NGUIManager nguiManager_;
		UIWindowWithListHierarchy list_;
		PersistanceUserSettings userSettings_;

		/// <summary>
		/// Created on the first Login call and reused afterwards, so HandleLoginCompleted is
		/// attached to Completed only once.
		/// </summary>
		InGameAuthManager inGameAuthManager_;

		public InGameMenu()
			: base(true, true)
		{
			isFullScreen = Screen.fullScreen;
			SingletonManager.Get(out prefabsManager_);
			SingletonManager.Get(out cameraManager_);

			SingletonManager.Get(out nguiManager_);
            PersistanceManager.Get(out userSettings_);
			// Applies the saved SSAO choice at once, also on mobile builds where no SSAO toggle is
			// added.
			cameraManager_.ToggleSSAO(userSettings_.useSSAO);

            // The list must exist before any Add call, because Add instantiates each button under
            // list_.grid.
            list_ = prefabsManager_.InstantiateNGUIIn<UIWindowWithListHierarchy>(PrefabNamesNGUI.UIWindowWithList, nguiManager_.UiRoot.gameObject);
			list_.background.gameObject.SetActive(false);
			list_.grid.cellHeight = 45;
			list_.grid.cellWidth = 220;
			// Must be created before the first Add, which inserts into it.
			items_ = new Dictionary<InGameMenuItemCode, InGameMenuItem>();
			if (!CompileConstants.MOBILE)
			{
				Add("UI_InGameMenu_FullScreen", InGameMenuItemType.Toggle, InGameMenuItemCode.FullScreen);
				Add("UI_InGameMenu_SSAO", InGameMenuItemType.Toggle, InGameMenuItemCode.SSAO);
			}
			Add("UI_InGameMenu_Language", InGameMenuItemType.Action, InGameMenuItemCode.Language);
			// Guests get a Login entry and signed-in users a Logout entry, so only one of the two
			// exists at start.
			if (userSettings_.guestUser)
			{
				Add("UI_InGameMenu_Login", InGameMenuItemType.Action, InGameMenuItemCode.Login);
			}
			else
			{
				Add("UI_InGameMenu_Logout", InGameMenuItemType.Action, InGameMenuItemCode.Logout);
			}
			Add("UI_InGameMenu_RestartGame", InGameMenuItemType.Action, InGameMenuItemCode.Restart);
			if (!CompileConstants.EDITOR)
			{
				Add("UI_InGameMenu_ExitGame", InGameMenuItemType.Action, InGameMenuItemCode.Quit);
			}
			// Add only finds each label; this sets every label's text once all items exist.
			RefreshTitles();
			SetContent(list_.transform, true, true);
		}

        /// <summary>
        /// Creates one item and its button; adding the same code twice makes Dictionary.Add throw.
        /// </summary>
        void Add(string title, InGameMenuItemType type, InGameMenuItemCode code)
		{
			InGameMenuItem item = new InGameMenuItem(title, type, code);
			items_.Add(code, item);
			item.button = prefabsManager_.InstantiateNGUIIn<UIButton>(PrefabNamesNGUI.UIWideButtonGreen, list_.grid.gameObject);
			// The lambda captures this item, so each button hands its own item to the click
			// handler.
			EventDelegate.Add(item.button.onClick, () => { HandleMenuButtonClick(item); });
			item.Text = item.button.GetComponentInChildren<UILabel>();
			// The label gets a higher depth than its button so NGUI draws the text on top.
			item.button.GetComponent<UIWidget>().depth = 5;
			item.Text.GetComponent<UIWidget>().depth = 6;
		}

		/// <summary>
		/// Rewrites every label from current state: toggles show "title: On/Off", Language shows
		/// "title: lang", other actions show the title alone.
		/// </summary>
		void RefreshTitles()
		{
			foreach (InGameMenuItem item in items_.Values)
			{
				if (item.type == InGameMenuItemType.Toggle)
				{
					switch (item.code)
					{
						case InGameMenuItemCode.FullScreen:
							item.titleValue = GetOnOff(isFullScreen);
							break;
						case InGameMenuItemCode.SSAO:
							item.titleValue = GetOnOff(userSettings_.useSSAO);
							break;
					}
					item.Text.text = string.Format("{0}: {1}", item.title, item.titleValue);
				}
				else if (item.code == InGameMenuItemCode.Language)
				{
					item.Text.text = string.Format("{0}: {1}", item.title, userSettings_.lang);
				}
				else
				{
					item.Text.text = item.title;
				}				
			}
			list_.grid.enabled = true;
		}

		string GetOnOff(bool value)
		{
			string key = value ? "UI_InGameMenu_On" : "UI_InGameMenu_Off";
			return Localisations.Get(key);
		}

		/// <summary>
		/// Toggle and Action items are handled the same way, running the code and then relabelling;
		/// GameState items load their gameStateType without relabelling.
		/// </summary>
		void HandleMenuButtonClick(InGameMenuItem item)
		{
			switch (item.type)
			{
				case InGameMenuItemType.GameState:					
						GameStateSwitcher.LoadGameStateAsync(item.gameStateType);
					break;
				case InGameMenuItemType.Toggle:				
						ExecuteCode(item);
						RefreshTitles();
					break;
				case InGameMenuItemType.Action:
						ExecuteCode(item);
						RefreshTitles();
					break;
			}			
		}

		void ExecuteCode(InGameMenuItem item)
		{
			switch (item.code)
			{
				case InGameMenuItemCode.FullScreen:
					ToggleFullscreen();
					break;
				case InGameMenuItemCode.SSAO:
					// Flips the flag, applies it to the camera and saves it, so the next
					// constructor's ToggleSSAO call restores the same choice.
					userSettings_.useSSAO = !userSettings_.useSSAO;
					cameraManager_.ToggleSSAO(userSettings_.useSSAO);
					PersistanceManager.Save(userSettings_);
					break;
				case InGameMenuItemCode.Logout:
					Logout();
					break;
				case InGameMenuItemCode.Login:
					Login();
					break;
				case InGameMenuItemCode.Quit:
					Quit();
					break;
				case InGameMenuItemCode.Restart:
					Restart();
					break;
				case InGameMenuItemCode.Language:
					SingletonManager.Get<Content.ContentManager>().ChangeLanguage();
					break;
			}
		}

		void Login()
		{
			if (inGameAuthManager_ == null)
			{
				inGameAuthManager_ = new InGameAuthManager();
				inGameAuthManager_.Completed += HandleLoginCompleted;
			}
			// Starts the email confirmation; the outcome arrives later through
			// HandleLoginCompleted.
			inGameAuthManager_.EmailConfirm();
        }

		void HandleLoginCompleted()
		{
			SplashScreenManager splashScreenManager = SingletonManager.Get<SplashScreenManager>();
			string message = Localisations.Get(Localisations.UI_Auth_ThanksForRegistration);
            splashScreenManager.ShowMessage(message, null, "ok");

			// The entry stays under the Login key; changing its title and code turns the same
			// button into a Logout button without rebuilding the list.
			items_[InGameMenuItemCode.Login].title = Localisations.Get("UI_InGameMenu_Logout");
			items_[InGameMenuItemCode.Login].code = InGameMenuItemCode.Logout;
			RefreshTitles();
		}

		/// <summary>
		/// Passed as the logout dialog's confirm callback; deletes the session, then loads the
		/// Enter state.
		/// </summary>
		void LogoutAction()
		{
			SessionManager sessionManager;
			SingletonManager.Get(out sessionManager);
			sessionManager.DeleteSesstion();

			GameStateSwitcher.LoadGameStateAsync(GameStateType.Enter);
		}

		void Logout()
		{
			SplashScreenManager splashScreenManager = SingletonManager.Get<SplashScreenManager>();
            string message = Localisations.Get(Localisations.UI_Auth_LogoutConfirm);
			string right = Localisations.Get("yes");
			string left = Localisations.Get("UI_Cancel");
            splashScreenManager.ShowDialogueMessage(message, LogoutAction, right, left);
		}

		void RestartAction()
		{
			GameStateSwitcher.LoadGameStateAsync(GameStateType.Enter);
		}

		void Restart()
		{
			SplashScreenManager splashScreenManager = SingletonManager.Get<SplashScreenManager>();
            string message = Localisations.Get("UI_RestartGameConfirm");
            string right = Localisations.Get("yes");
            string left = Localisations.Get("UI_Cancel");
            splashScreenManager.ShowDialogueMessage(message, RestartAction, right, left);
		}

		/// <summary>
		/// Leaves fullscreen by clearing the flag, or enters it at the mode of Screen.resolutions
		/// with the largest width, the taller of those with that width.
		/// </summary>
		void ToggleFullscreen()
		{
			if (Screen.fullScreen)
			{
				Screen.fullScreen = false;
				isFullScreen = false;
			}
			else
			{
				Vector2 resolution = Vector2.zero;
				// For modes 1600x1200 and 1920x1080 this yields 1920x1080; an empty list leaves
				// 0x0.
				foreach (Resolution resol in Screen.resolutions)
				{					
					if (resol.width > resolution.x)
					{
						resolution.x = resol.width;
						resolution.y = resol.height;
					}
					if (resol.width == resolution.x && resol.height > resolution.y)
					{
						resolution.y = resol.height;
					}
				}
				Screen.SetResolution((int)resolution.x, (int)resolution.y, true);
				isFullScreen = true;
			}
		}

		/// <summary>
		/// Mobile builds call Application.Quit; other builds end by killing the current process.
		/// </summary>
		void Quit()
		{
			if (CompileConstants.MOBILE)
			{
				Application.Quit();
			}
			else
			{
				Process.GetCurrentProcess().Kill();
			}
		}
    }

	/// <summary>
	/// Data for one menu entry: localised title, behaviour type, action code, target game state,
	/// and the button and label bound in Add.
	/// </summary>
	public class InGameMenuItem
	{
		public string title;
		public InGameMenuItemType type;
		public InGameMenuItemCode code;
		public GameStateType gameStateType;
		public UILabel Text { get; internal set; }
		/// <summary>
		/// Localised On/Off text for toggles, set by RefreshTitles.
		/// </summary>
		internal string titleValue;
		internal UIButton button;

		public InGameMenuItem(string title, InGameMenuItemType type, InGameMenuItemCode code)
		{
			// The argument is a localisation key; the stored title is its translated text.
			title = Localisations.Get(title);
			this.title = title;
			this.code = code;
			this.type = type;			
		}
	}
}
