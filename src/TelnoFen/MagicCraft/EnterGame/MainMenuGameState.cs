/*
 * Shows the main menu and runs its three paths: guest play, sign-in and the settings menu. Init
 * fetches the shared managers, shows the splash screen, routes HTTP errors to dialogs and wires
 * the auth manager's completion to StartGame. OnDataLoaded then builds the button grid, and the
 * button handlers assume gridPanel_ already exists. Guest play registers through the session
 * manager and continues to realm selection, while any failure shows a message whose button
 * restarts from the Enter state.
 */
using System;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.GameStates;
using UnityEngine;

namespace TelnoFen.MagicCraft.EnterGame
{
    public class MainMenuGameState : GameState
    {
        /// <summary>
        /// Pairs a localised button title with its click handler for the grid built in
        /// OnDataLoaded.
        /// </summary>
        struct ButtonInfo
        {
            public EventDelegate.Callback callback;
            public string title;

            public ButtonInfo(string title, EventDelegate.Callback callback)
            {
                this.title = title;
                this.callback = callback;
            }
        }

        InGameAuthManager inGameAuthManager_;
        NGUIManager nguiManager_;
        SplashScreenManager splashScreenManager_;
        DialogueManager dialogueManager_;
        WindowsManager windowsManager_;
        HttpService httpService_;
        SessionManager sessionManager_;
        GridPanel gridPanel_;

        public MainMenuGameState()
        {

        }

        public override void Init()
        {
            // The managers are fetched with Get rather than TryGet, and the handlers below use
            // them without null checks.
            SingletonManager.Get(out nguiManager_);
            SingletonManager.Get(out splashScreenManager_);
            SingletonManager.Get(out windowsManager_);
            SingletonManager.Get(out sessionManager_);
            SingletonManager.Get(out httpService_);
            SingletonManager.Get(out dialogueManager_);

            splashScreenManager_.ShowSplashScreen();
            httpService_.UnhandledError += HandleError;
            // The auth manager is created here rather than fetched, and its Completed event moves
            // the game to the PrivateIsland state.
            inGameAuthManager_ = new InGameAuthManager();
            inGameAuthManager_.Completed += StartGame;
        }

        public override void Dispose()
        {
            httpService_.UnhandledError -= HandleError;
        }

        void HandleError(object sender, ErrorEventArguments e)
        {
            dialogueManager_.HandleError(e.ErrorCode, e.Message);
        }

        public override void OnDataLoaded()
        {
            gridPanel_ = new GridPanel(
                nguiManager_.UiRoot.transform,
                true,
                false,
                440,
                90
            );

            // Buttons are added to the grid in this array order: play as guest, sign in, then
            // settings.
            ButtonInfo[] buttons = new ButtonInfo[]{
                new ButtonInfo(Localisations.Get("UI_MainMenu_Play"), StartAsGuest),
                new ButtonInfo(Localisations.Get("UI_MainMenu_Auth"), StartAuthorize),
                new ButtonInfo(Localisations.Get("UI_MainMenu_Settings"), ToggleSettings),
            };
            for (var i = 0; i < buttons.Length; i++)
            {
                gridPanel_.AddButton(buttons[i].title, buttons[i].callback);
            }
        }

        void StartAuthorize()
        {
            gridPanel_.gameObject.SetActive(false);
            // Hides the menu while sign-in windows are open; the AllWindowsClosed handler
            // subscribed here brings it back.
            windowsManager_.AllWindowsClosed += HandleAllWindowsClosed;
            inGameAuthManager_.StartAuthorize();
        }

        void HandleAllWindowsClosed()
        {
            // Unsubscribes itself first, so the grid is restored once per sign-in attempt and
            // repeated attempts do not pile up handlers.
            windowsManager_.AllWindowsClosed -= HandleAllWindowsClosed;
            gridPanel_.gameObject.SetActive(true);
        }

        void StartGame()
        {
            GameStateSwitcher.LoadGameStateAsync(GameStateType.PrivateIsland);
        }

        void StartAsGuest()
        {
            gridPanel_.gameObject.SetActive(false);
            // The grid stays hidden for the whole request; any outcome other than success sends
            // the player through Restart rather than back to the menu.
            HttpCommandTask task = sessionManager_.SendRegistrationGuest();
            task.Completed += HandleGuestRegistration;
            task.Error += Task_Error;
        }

        void HandleGuestRegistration(object sender, EventArgs e)
        {
            HttpCommandTask task = (HttpCommandTask)sender;
            // A successful read moves on to realm selection through the auth manager whose
            // Completed event is wired to StartGame; otherwise the failure is shown with an ok
            // button that restarts.
            if (sessionManager_.ReadGuestRegistration(task))
            {
                inGameAuthManager_.SelectRealm();
            }
            else
            {
                splashScreenManager_.ShowMessage("Unable to complete guest registration", Restart, "ok");
            }
        }

        void Task_Error(object sender, ErrorEventArguments e)
        {
            splashScreenManager_.ShowMessage(e.Message, Restart, "ok");
        }

        void Restart()
        {
            // Returns to the Enter state instead of showing the grid again, which stays hidden
            // after a failed guest attempt.
            GameStateSwitcher.LoadGameStateAsync(GameStateType.Enter);
        }

        void ToggleSettings()
        {
            windowsManager_.ToggleInGameMenu();
        }
    }
}
