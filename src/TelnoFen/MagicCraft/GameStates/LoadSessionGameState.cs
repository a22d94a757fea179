/*
 * Startup state that runs AutoSessionManager's session restore behind the splash screen and routes
 * on the result. A restored session goes to InitSession. A failed one clears the stored session
 * and goes to MainMenu, while a guest user gets an error through DialogueManager instead. With no
 * internet connection it shows a message whose ok button reloads this same state. Handlers are
 * attached in Init and detached in Dispose, because the session manager is a shared singleton.
 */
using TelnoFen.MagicCraft.Authorization;

namespace TelnoFen.MagicCraft.GameStates
    {
    public class LoadSessionGameState : GameState
        {
        AutoSessionManager sessionManager_;
        SplashScreenManager splashScreenManager_;

        public LoadSessionGameState()
            {
            }

        public override void Init()
            {
            SingletonManager.Get(out sessionManager_);

            SingletonManager.Get(out splashScreenManager_);
            splashScreenManager_.ShowSplashScreen();

            // Both handlers are attached before the restore starts, so neither result can be
            // missed.
            sessionManager_.InternetConnectionCheckingCompleted += this.HandleInternetConnectionCheckingCompleted;
            sessionManager_.SessionCheckingCompleted += this.HandleSessionCheckingCompleted;

            sessionManager_.TryResoreSession();
            }

        public override void Dispose()
            {
            sessionManager_.InternetConnectionCheckingCompleted -= this.HandleInternetConnectionCheckingCompleted;
            sessionManager_.SessionCheckingCompleted -= this.HandleSessionCheckingCompleted;
            }

        private void HandleInternetConnectionCheckingCompleted()
            {
            if (!sessionManager_.hasInternetConnection)
                {
                splashScreenManager_.ShowMessage(Localisations.vocabulary["Error_No_Internet_Connection"], Restart, "ok");
                }
            }

        private void HandleSessionCheckingCompleted()
            {
            if (sessionManager_.hasSession)
                {
                GameStateSwitcher.LoadGameStateAsync(GameStateType.InitSession);
                }
            else
                {
                PersistanceUserSettings persistanceUserSettings;
                PersistanceManager.Get(out persistanceUserSettings);
                // Guests skip ClearSesstion and MainMenu; only the GuestSessionRestore error is
                // raised for them.
                if (persistanceUserSettings.guestUser)
                    {
                    SingletonManager.Get<DialogueManager>().HandleError(ErrorCode.GuestSessionRestore, string.Empty);
                    }
                else
                    {
                    // Clearing also re-arms the manager's login fallback for the next restore.
                    sessionManager_.ClearSesstion();
                    GameStateSwitcher.LoadGameStateAsync(GameStateType.MainMenu);
                    }
                }
            }

        private void Restart()
            {
            GameStateSwitcher.LoadGameStateAsync(GameStateType.LoadSession);
            }
        }
    }
