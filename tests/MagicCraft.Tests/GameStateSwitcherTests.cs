// The start of the game: GameStateSwitcher maps states to classes, registers their services and
// runs the phases; the frame loop of the engine stand-in runs in-process.
using System;
using System.Collections.Generic;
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
	[Collection("Engine")]
	public class GameStateSwitcherTests : IDisposable
	{
		readonly List<string> phases_ = new List<string>();

		public GameStateSwitcherTests()
		{
			ResetGame();
			SingletonManager.PhaseStarted += Record;
		}

		public void Dispose()
		{
			SingletonManager.PhaseStarted -= Record;
			ResetGame();
		}

		void Record(SingletonPhase phase)
		{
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
			Assert.Equal(new[] { "Enter Init", "Enter DataLoaded", "Enter LogicLoaded" }, phases_);
			var enterNgui = SingletonManager.Get<NGUIManager>();
			Assert.True(enterNgui.UiRoot != null);

			for (int i = 0; i < 3 && SingletonManager.Get<GameState>() == enter; i++)
				Engine.Frame(0.033f);

			Assert.IsType<LoadSessionGameState>(SingletonManager.Get<GameState>());
			Assert.Equal(new[] { "Enter Init", "Enter DataLoaded", "Enter LogicLoaded", "Enter ThreadStop",
				"LoadSession Init", "LoadSession DataLoaded", "LoadSession LogicLoaded" }, phases_);
			Assert.NotSame(enterNgui, SingletonManager.Get<NGUIManager>());
			Assert.True(enterNgui.UiRoot == null);
		}

		[Fact]
		public void AStateWithDataWaitsForContentAndGetsItsFlagsServices()
		{
			GameStateSwitcher.LoadGameStateAsync(GameStateType.MainMenu);

			Assert.IsType<MainMenuGameState>(SingletonManager.Get<GameState>());
			Assert.Equal(new[] { "MainMenu Init" }, phases_);
			Assert.True(SingletonManager.Contains<PlayerManagerBase>());
			Assert.False(SingletonManager.Contains<PlayerManager>());
			Assert.True(SingletonManager.Contains<WindowsManager>());
		}
	}
}
