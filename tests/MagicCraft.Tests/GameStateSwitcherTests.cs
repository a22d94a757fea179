// The start of the game: GameStateSwitcher maps states to classes, registers their services and
// runs the phases, every state's with no service failing (issue 13); the frame loop of the engine
// stand-in runs in-process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using GameServer;
using TelnoFen.Infrastructure;
using TelnoFen.Infrastructure.SingletonManagerCore;
using TelnoFen.MagicCraft;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.EnterGame;
using TelnoFen.MagicCraft.GameStates;
using UnityEngine;
using Xunit;
using static MagicCraft.Tests.TestGame;

namespace MagicCraft.Tests
{
	/// <summary>
	/// xUnit runs the tests of one collection one after another; these tests share the engine and
	/// SingletonManager statics.
	/// </summary>
	[Collection("Engine")]
	public class GameStateSwitcherTests : IDisposable
	{
		readonly List<string> phases_ = new List<string>();

		public GameStateSwitcherTests()
		{
			ResetGame();
			// PhaseStarted is static, so Dispose must unsubscribe, or later tests would go on
			// writing into this instance's list.
			SingletonManager.PhaseStarted += Record;
		}

		public void Dispose()
		{
			SingletonManager.PhaseStarted -= Record;
			ResetGame();
		}

		void Record(SingletonPhase phase)
		{
			// The state is read when the phase starts, so each entry reads like "Enter Init" and
			// shows which state the phase belongs to.
			phases_.Add(SingletonManager.Get<GameState>().type + " " + phase);
		}

		[Fact]
		public void EnterRunsItsPhasesAndSwitchesToLoadSessionOnALaterFrame()
		{
			GameStateSwitcher.LoadGameStateAsync(GameStateType.Enter);

			var enter = SingletonManager.Get<GameState>();
			Assert.IsType<EnterGameState>(enter);
			Assert.Equal(GameStateType.Enter, enter.type);
			Assert.Same(enter, SingletonManager.Get<EnterGameState>());
			Assert.Same(SingletonManager.Get<AutoSessionManager>(), SingletonManager.Get<SessionManager>());
			// All three phases of Enter have run before LoadGameStateAsync returns.
			Assert.Equal(new[] { "Enter Init", "Enter DataLoaded", "Enter LogicLoaded" }, phases_);
			var enterNgui = SingletonManager.Get<NGUIManager>();
			Assert.True(enterNgui.UiRoot != null);

			// At most three frames run, stopping as soon as the state has changed.
			for (int i = 0; i < 3 && SingletonManager.Get<GameState>() == enter; i++)
				Engine.Frame(0.033f);

			Assert.IsType<LoadSessionGameState>(SingletonManager.Get<GameState>());
			Assert.Equal(new[] { "Enter Init", "Enter DataLoaded", "Enter LogicLoaded", "Enter ThreadStop",
				"LoadSession Init", "LoadSession DataLoaded", "LoadSession LogicLoaded" }, phases_);
			// The new state gets a new NGUIManager, and the old one's UiRoot is cleared.
			Assert.NotSame(enterNgui, SingletonManager.Get<NGUIManager>());
			Assert.True(enterNgui.UiRoot == null);
		}

		[Fact]
		public void AStateWithDataWaitsForContentAndGetsItsFlagsServices()
		{
			GameStateSwitcher.LoadGameStateAsync(GameStateType.MainMenu);

			Assert.IsType<MainMenuGameState>(SingletonManager.Get<GameState>());
			// Only Init has run; the later phases of this state have not started.
			Assert.Equal(new[] { "MainMenu Init" }, phases_);
			Assert.True(SingletonManager.Contains<PlayerManagerBase>());
			// Some service is registered as PlayerManagerBase, but it is not a PlayerManager.
			Assert.False(SingletonManager.Contains<PlayerManager>());
			Assert.True(SingletonManager.Contains<WindowsManager>());
		}

		[Fact]
		public void ContainsIsFalseForAServiceWhoseScopeIsGone()
		{
			GameStateSwitcher.LoadGameStateAsync(GameStateType.MainMenu);

			// Reset drops the state's services (WindowsManager) but keeps HttpService, which only
			// Dispose removes.
			SingletonManager.Reset();
			Assert.True(SingletonManager.Contains<HttpService>());
			Assert.False(SingletonManager.Contains<WindowsManager>());
			SingletonManager.Dispose();
			Assert.False(SingletonManager.Contains<HttpService>());
		}

		[Fact]
		public void EveryStateRunsItsPhasesWithNoServiceFailing()
		{
			string dir = Path.Combine(Path.GetTempPath(), "mc-states-" + Guid.NewGuid().ToString("N"));
			// These statics are saved here and restored in the finally block.
			string deployUrl = ServerConfig.DEPLOY_BASE_URL, rpc = DataStorage.rpc, persistent = Application.persistentDataPath;
			var failures = new List<string>();
			Application.LogCallback logged = (condition, stackTrace, type) =>
			{
				if (type == LogType.Error && condition.Contains("failed in phase"))
					failures.Add(SingletonManager.Get<GameState>().type + ": " + condition);
			};
			int port;
			LuaApi.DataDir = Path.Combine(dir, "server");
			HttpListener listener = StartGameServer(out port);
			ServerConfig.DEPLOY_BASE_URL = string.Format("http://127.0.0.1:{0}/", port);
			DataStorage.rpc = ServerConfig.DEPLOY_BASE_URL + "lua/";
			Application.persistentDataPath = Path.Combine(dir, "client");
			Application.logMessageReceived += logged;
			try
			{
				// Reflection reads the private states_ dictionary, so every registered state is
				// covered without listing them; renaming that field breaks the test.
				var states = (IDictionary)typeof(GameStateSwitcher)
					.GetField("states_", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
				foreach (GameStateType type in states.Keys)
				{
					ResetGame();
					DataStorage.unetPort = FreePort();
					GameStateSwitcher.LoadGameStateAsync(type);
					// A state that never reaches LogicLoaded is not asserted here; only logged
					// phase failures are.
					RunFramesUntil(() => phases_.Contains(type + " LogicLoaded"), 30);
				}
			}
			finally
			{
				Application.logMessageReceived -= logged;
				ResetGame();
				listener.Close();
				ServerConfig.DEPLOY_BASE_URL = deployUrl;
				DataStorage.rpc = rpc;
				Application.persistentDataPath = persistent;
				Directory.Delete(dir, true);
			}
			// The assertion comes after the cleanup, and its message lists every failing state at
			// once.
			Assert.Empty(failures);
		}
	}
}
