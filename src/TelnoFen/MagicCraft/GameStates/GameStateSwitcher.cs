/*
 * Starts game states. A state starts with a fresh state scope: the switcher registers the
 * permanent services once, then the services the state's flags call for (see GameStateType), the
 * state itself under its own type and under GameState, and Slowpoke last. It runs Init; then
 * DataLoaded at once for the NoData states, or when ContentManager has loaded for the others;
 * Slowpoke turns DataLoaded into LogicLoaded. Switching away from a running state waits for the
 * next frame (it is mostly asked for from the state's own handlers), runs ThreadStop, disposes
 * the state's services and loads the next state's scene before the next state starts.
 */
using System;
using System.Collections.Generic;
using TelnoFen.FX;
using TelnoFen.Infrastructure;
using TelnoFen.Infrastructure.FileSystem;
using TelnoFen.Infrastructure.SingletonManagerCore;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.EnterGame;
using TelnoFen.MagicCraft.Infrastructure;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.MagicCraft.Network;
using TelnoFen.MagicCraft.Network.Server;
using TelnoFen.MagicCraft.Sound;
using TelnoFen.ShapeEngine;
using TelnoFen.VoxelEngine;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TelnoFen.MagicCraft.GameStates
{
	public static class GameStateSwitcher
	{
		static readonly Dictionary<GameStateType, Func<GameState>> states_ = new Dictionary<GameStateType, Func<GameState>>
		{
			{ GameStateType.Enter, () => new EnterGameState() },
			{ GameStateType.MainMenu, () => new MainMenuGameState() },
			{ GameStateType.LoadSession, () => new LoadSessionGameState() },
			{ GameStateType.InitSession, () => new InitSessionGameState() },
			{ GameStateType.PrivateIsland, () => new PrivateIslandGameState() },
			{ GameStateType.OtherPlayerIsland, () => new OtherPlayerIslandGameState() },
			{ GameStateType.CommonIsland, () => new CommonIslandGameState() },
			{ GameStateType.LimboIsland, () => new LimboIslandGameState() },
			{ GameStateType.OfflineSandbox, () => new SandboxGameState() },
			{ GameStateType.VoxelGenerator, () => new VoxelGeneratorGameState() },
			{ GameStateType.WindowsDebug, () => new WindowsDebugGameState() },
			{ GameStateType.UnityServer, () => new UnityServerGameState() },
			{ GameStateType.UnityServerIdle, () => new UnityServerIdleGameState() },
		};

		static GameStateType? next_;
		static bool waitingForData_;

		static GameStateSwitcher()
		{
			SingletonManager.PhaseStarted += LogPhase;
		}

		/// <summary>
		/// The first state starts at once; a switch from a running state happens on the next
		/// frame, and of several asked for in one frame the last one wins.
		/// </summary>
		public static void LoadGameStateAsync(GameStateType type)
		{
			GameState running;
			if (!SingletonManager.Inited || !SingletonManager.TryGet(out running))
			{
				next_ = null;
				Start(type);
				return;
			}

			Log.Info("Switching from {0} to {1}", running.type, type);
			if (!next_.HasValue)
				SingletonManager.Get<PermanentUnityEvent>().Subscribe(UnityEventType.Update, Switch, true);
			next_ = type;
		}

		static void LogPhase(SingletonPhase phase)
		{
			GameState state;
			if (SingletonManager.TryGet(out state))
				Log.Info("{0}: {1}", state.type, phase);
		}

		static void Switch()
		{
			if (!next_.HasValue)
				return;
			GameStateType type = next_.Value;
			next_ = null;

			SingletonManager.InitiatePhase(SingletonPhase.ThreadStop);
			SingletonManager.Reset();
			// Each state has a scene of its own; objects kept by DontDestroyOnLoad stay.
			SceneManager.LoadScene(type.ToString());
			Start(type);
		}

		static void Start(GameStateType type)
		{
			waitingForData_ = false;

			if (type == GameStateType.StopGame)
			{
				Application.Quit();
				return;
			}

			Func<GameState> create;
			if (!states_.TryGetValue(type, out create))
			{
				Log.Error("No game state for {0}", type);
				return;
			}

			SingletonManager.Init(type.ToString());
			AddPermanentServices();
			AddStateServices(type);

			GameState state = create();
			state.type = type;
			SingletonManager.Add(typeof(GameState), state);
			SingletonManager.Add(state.GetType(), state);
			SingletonManager.Add<Slowpoke>();

			SingletonManager.InitiatePhase(SingletonPhase.Init);
			if ((type & GameStateType.NoData) != 0)
			{
				SingletonManager.InitiatePhase(SingletonPhase.DataLoaded);
			}
			else
			{
				waitingForData_ = true;
				SingletonManager.Get<ContentManager>().Load();
			}
		}

		static void HandleContentLoaded(object sender, EventArgs e)
		{
			if (!waitingForData_)
				return;
			waitingForData_ = false;
			SingletonManager.InitiatePhase(SingletonPhase.DataLoaded);
		}

		/// <summary>
		/// Services that live as long as the program, whatever the state; each is added once.
		/// </summary>
		static void AddPermanentServices()
		{
			SingletonManager.TryAddPermanentSingleton<PermanentUnityEvent>();
			SingletonManager.TryAddPermanentSingleton<PrefabsManager>();
			SingletonManager.TryAddPermanentSingleton<FilesManager>();
			SingletonManager.TryAddPermanentSingleton<HttpService>();
			AutoSessionManager sessionManager;
			if (SingletonManager.TryAddPermanentSingleton(out sessionManager))
				SingletonManager.Add<SessionManager>(sessionManager, true);
			ContentManager contentManager;
			if (SingletonManager.TryAddPermanentSingleton(out contentManager))
				contentManager.Loaded += HandleContentLoaded;
			SingletonManager.TryAddPermanentSingleton<ClientSettings>();
			SingletonManager.TryAddPermanentSingleton<SplashScreenManager>();
			SingletonManager.TryAddPermanentSingleton<DialogueManager>();
			SingletonManager.TryAddPermanentSingleton<RateManager>();
			// The server clock set by sync on the private island is read on the shared islands too.
			SingletonManager.TryAddPermanentSingleton<TimeManager>();
		}

		/// <summary>
		/// Services of one state, grouped by the flags of GameStateType, in the order their
		/// constructors and Init need: a service that uses another there comes after it.
		/// </summary>
		static void AddStateServices(GameStateType type)
		{
			SingletonManager.Add<UnityEvent>(new UnityEventRuntimeConductor());
			SingletonManager.Add(new QueueManager());
			// The state's actors and cameras, kept through its scene load and destroyed when it ends.
			SingletonManager.Add(new PermanentUnityObjects());
			SingletonManager.Add(new CameraManager());
			SingletonManager.Add(new NGUIManager());

			// The NoData states show their error dialogs through WindowsManager too.
			if (Has(type, GameStateType.UseInGameMenu | GameStateType.UseUserInterface | GameStateType.NoData))
			{
				SingletonManager.Add(new CursorManager());
				if (Has(type, GameStateType.UseInGameMenu | GameStateType.UseUserInterface))
					SingletonManager.Add(new InputManager());
				SingletonManager.Add(new WindowsManager());
			}

			if (Has(type, GameStateType.UsePlayer))
			{
				var playerManager = new PlayerManager();
				SingletonManager.Add(playerManager);
				SingletonManager.Add<PlayerManagerBase>(playerManager);
				SingletonManager.Add(new PlayerStatus());
			}
			else if (Has(type, GameStateType.UseActors))
			{
				SingletonManager.Add(new PlayerManagerBase());
			}

			if (Has(type, GameStateType.UseVoxels))
			{
				SingletonManager.Add(new ThreadManager());
				SingletonManager.Add(new FXManager());
				SingletonManager.Add(new VoxelManager());
				SingletonManager.Add(new VoxelEnviromentRuntime());
				SingletonManager.Add(new VoxelEnviroment());
				SingletonManager.Add(new ShapeManager());
				SingletonManager.Add(new SoundManager());
			}

			if (Has(type, GameStateType.UsePlayer | GameStateType.UseUserInterface))
			{
				SingletonManager.Add(new CraftManager());
				SingletonManager.Add(new SlotManager());
				SingletonManager.Add(new BuildingsManager());
				SingletonManager.Add(new SideMenuManager());
			}
			else if (Has(type, GameStateType.UseVoxels))
			{
				// The headless server's VoxelSandbox fetches the slots too.
				SingletonManager.Add(new SlotManager());
			}

			if (Has(type, GameStateType.UseUserInterface))
			{
				if (type == GameStateType.CommonIsland)
				{
					SingletonManager.Add<HighLevelNetworkConductor>(new HighLevelNetworkConductor());
					SingletonManager.Add<Server>(new UNetClientServerLogic());
				}
				else if (type == GameStateType.LimboIsland)
				{
					// Limbo only sends PVP checks, which every Server sends itself.
					SingletonManager.Add(new Server());
				}
				else
				{
					SingletonManager.Add<Server>(new LuaClientServerLogic());
				}
				SingletonManager.Add(new PVPInstancesManager());
			}

			if (Has(type, GameStateType.UseVoxels))
			{
				SingletonManager.Add(new VoxelSandbox());
				// VoxelDebug fetches VoxelSandbox when it is made.
				SingletonManager.Add(new VoxelDebug());
			}
		}

		static bool Has(GameStateType type, GameStateType flags)
		{
			return (type & flags) != 0;
		}
	}
}
