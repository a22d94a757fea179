/*
 * Resets shared content, applies overrides taken from command-line arguments and then hands
 * control to a chosen next state. Init stores the connection and deploy settings in DataStorage,
 * ServerConfig and the file manager, and picks nextGameState_. OnLogicLoaded later switches to
 * that state, so it relies on Init having run first. Arguments that are absent or fail to parse
 * leave the existing values in place.
 */
using System.Collections.Generic;
using TelnoFen.Infrastructure.FileSystem;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.GameStates;
using TelnoFen.Utils;
using UnityEngine;

namespace TelnoFen.MagicCraft.EnterGame
{
    public class EnterGameState : GameState
    {
        const string GAMESTATE_ARGUMENT = "gamestate";
        const string URL_ARGUMENT = "url";
        const string UPDATERATE_ARGUMENT = "updaterate";
        const string PORT_ARGUMENT = "port";
        const string RPC_ARGUMENT = "rpc";
        const string DEPLOY_VERSION_ARGUMENT = "deploy_version";
        const string DEPLOY_URL_ARGUMENT = "deploy_url";
        const GameStateType DEFAULT_GAMESTATE = GameStateType.LoadSession;
        GameStateType nextGameState_;

        public EnterGameState()
        {
        }

        public override void Init()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            ContentManager contentManager;
            // Content is cleared only when a ContentManager is already registered, and a forced
            // generation 0 collection follows straight after.
            if (SingletonManager.TryGet(out contentManager))
            {
                contentManager.Clear();
            }
            System.GC.Collect(0, System.GCCollectionMode.Forced);

            Dictionary<string, string> args = CommandLineArgumentsConductor.GetArguments();
            if (args.ContainsKey(GAMESTATE_ARGUMENT))
            {
                // LoadSession is passed to EnumUtils.TryParse as the fallback, and it is also the
                // next state when the argument is absent.
                EnumUtils.TryParse(args[GAMESTATE_ARGUMENT], out nextGameState_, GameStateType.LoadSession);
            }
            else
            {
                nextGameState_ = GameStateType.LoadSession;
            }

            if (args.ContainsKey(URL_ARGUMENT))
            {
                DataStorage.unetUrl = args[URL_ARGUMENT];
            }

            if (args.ContainsKey(RPC_ARGUMENT))
            {
                DataStorage.rpc = args[RPC_ARGUMENT];
            }

            int port;
            // The port is applied only when it parses as an int, so a non-numeric value keeps the
            // earlier DataStorage.unetPort.
            if (args.ContainsKey(PORT_ARGUMENT) && int.TryParse(args[PORT_ARGUMENT], out port))
            {
                DataStorage.unetPort = port;
            }

            float updateRate;
            if (args.ContainsKey(UPDATERATE_ARGUMENT) && float.TryParse(args[UPDATERATE_ARGUMENT], out updateRate))
            {
                DataStorage.updateRate = updateRate;
            }

            if (args.ContainsKey(DEPLOY_URL_ARGUMENT))
            {
                // The deploy URL goes into ServerConfig and, when a FilesManager is registered,
                // into its defaultHosting as well.
                ServerConfig.DEPLOY_BASE_URL = args[DEPLOY_URL_ARGUMENT];
                FilesManager filesManager;
                if (SingletonManager.TryGet(out filesManager))
                {
                    filesManager.defaultHosting = ServerConfig.DEPLOY_BASE_URL;
                }
            }
        }

        public override void OnLogicLoaded()
        {
            // Switches to the state that Init chose.
            GameStateSwitcher.LoadGameStateAsync(nextGameState_);
        }
    }
}
