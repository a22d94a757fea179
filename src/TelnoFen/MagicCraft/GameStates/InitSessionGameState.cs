/*
 * Shows the splash screen when the state starts and, once its logic has loaded, moves on
 * asynchronously to the PrivateIsland state, with no choice between states.
 */
using TelnoFen.MagicCraft.Authorization;
using UnityEngine;

namespace TelnoFen.MagicCraft.GameStates
    {
    public class InitSessionGameState : GameState
        {
        SplashScreenManager splashScreenManager_;

        SessionManager sessionManager_;

        public InitSessionGameState()
            {
            }

        public override void Init()
            {
            SingletonManager.Get(out splashScreenManager_);
            splashScreenManager_.ShowSplashScreen();
            }

        public override void OnLogicLoaded()
            {
            Log.Info("Pretend to select gamestate");

            GameStateSwitcher.LoadGameStateAsync(GameStateType.PrivateIsland);
            }
        }
    }
