// Account and session jobs (issues 4, 14): guest play, register and sign in, a refused sign-in shown
// once after the main menu's restart, two realms listed and the picked one entered, the saved
// session restored at start, the character window (a new named character with a skin, the empty
// name refused, a guest renamed) and the rate window's stars, through SessionManager/AutoSessionManager,
// HttpService and the windows against the game server stand-in started in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using GameServer;
using TelnoFen;
using TelnoFen.Infrastructure;
using TelnoFen.Infrastructure.SingletonManagerCore;
using TelnoFen.MagicCraft;
using TelnoFen.MagicCraft.Authorization;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.GameStates;
using UnityEngine;
using Xunit;
using static MagicCraft.Tests.TestGame;

namespace MagicCraft.Tests
{
	[Collection("Engine")]
	public class SessionTests : IDisposable
	{
		const int TimeoutSeconds = 20;

		/// <summary>
		/// Each test instance gets its own temp folder: the server keeps its state under "server"
		/// and the client its persistent data under "client", so no two tests share accounts,
		/// characters or saved sessions.
		/// </summary>
		readonly string dir_ = Path.Combine(Path.GetTempPath(), "mc-session-" + Guid.NewGuid().ToString("N"));
		readonly HttpListener server_;
		readonly int port_;
		/// <summary>
		/// Kept so that Dispose can put back the static deploy URL, which EnterMainMenu points at
		/// the local server.
		/// </summary>
		readonly string deployUrl_ = ServerConfig.DEPLOY_BASE_URL;

		/// <summary>
		/// The order matters here: the data folder is set before the server starts so its state
		/// file lands under dir_, and the RPC address needs the port the server was given before
		/// the game starts.
		/// </summary>
		public SessionTests()
		{
			LuaApi.DataDir = Path.Combine(dir_, "server");
			server_ = StartGameServer(out port_);
			DataStorage.rpc = string.Format("http://127.0.0.1:{0}/lua/", port_);
			StartGame();
		}

		/// <summary>
		/// Drops the game's singletons before stopping the listener, then restores the static
		/// deploy URL so later test classes see the value from before.
		/// </summary>
		public void Dispose()
		{
			ResetGame();
			server_.Stop();
			ServerConfig.DEPLOY_BASE_URL = deployUrl_;
		}

		/// <summary>
		/// Looked up on every use, because StartGame replaces the registered instance on each
		/// simulated restart.
		/// </summary>
		AutoSessionManager Session
		{
			get { return SingletonManager.Get<AutoSessionManager>(); }
		}

		/// <summary>
		/// A (re)start of the game with the services GameStateSwitcher gives the session.
		/// </summary>
		void StartGame()
		{
			// Clearing first lets a test call StartGame again as a restart. The client folder
			// under dir_ is not cleared, so the settings saved by the earlier run are still there
			// for TryResoreSession to read.
			ResetGame();
			Application.persistentDataPath = Path.Combine(dir_, "client");
			SingletonManager.Init();
			SingletonManager.Add(new PermanentUnityEvent(), true);
			SingletonManager.Add(new HttpService(), true);
			var session = new AutoSessionManager();
			SingletonManager.Add(session, true);
			// The same AutoSessionManager object is also registered under SessionManager, so a
			// lookup by either type reaches one shared session state.
			SingletonManager.Add<SessionManager>(session, true);
			SingletonManager.Add<UnityEvent>(new UnityEventRuntimeConductor());
			SingletonManager.Add(new QueueManager());
			// The Init phase is started only after every service above is registered.
			SingletonManager.InitiatePhase(SingletonPhase.Init);
		}

		/// <summary>
		/// The main menu state with the services and content the character window uses.
		/// </summary>
		void EnterMainMenu()
		{
			// Loading the main menu state brings in its own services, so the ones StartGame
			// registered are dropped first.
			ResetGame();
			ServerConfig.DEPLOY_BASE_URL = string.Format("http://127.0.0.1:{0}/", port_);
			bool loaded = false;
			// The flag turns true once the LogicLoaded phase has started. The handler is removed
			// after the wait so that later loads do not write to this finished call's local.
			Action<SingletonPhase> phaseStarted = phase => loaded |= phase == SingletonPhase.LogicLoaded;
			SingletonManager.PhaseStarted += phaseStarted;
			GameStateSwitcher.LoadGameStateAsync(GameStateType.MainMenu);
			RunFramesUntil(() => loaded, TimeoutSeconds);
			SingletonManager.PhaseStarted -= phaseStarted;
		}

		/// <summary>
		/// Opens the character window in the given mode; completed turns true when it reports.
		/// </summary>
		CreateCharacterWindowHierarchy OpenCharacterWindow(CreateCharacterWindow.Mode mode, Action completed)
		{
			// mode is set before Start, which builds the window's widgets for that mode.
			var window = new CreateCharacterWindow { mode = mode };
			window.Completed += (sender, e) => completed();
			window.Start();
			return window.hierarchy.gameObject.GetComponentsInChildren<CreateCharacterWindowHierarchy>().Single();
		}

		static void Click(Component widget)
		{
			// Delivers NGUI's OnClick message to the widget's object, as a tap would.
			widget.gameObject.SendMessage("OnClick");
		}

		/// <summary>
		/// The text of the dialog the splash screen shows, or null while none is shown.
		/// </summary>
		static string DialogText()
		{
			// Returns null when no dialog is open. SingleOrDefault throws if two dialogs are open
			// at once, so a doubled dialog fails the calling test.
			return Engine.RootObjects.SelectMany(root => root.GetComponentsInChildren<UIDialogWindowHierarchy>())
				.Select(dialog => dialog.message.text).SingleOrDefault();
		}

		/// <summary>
		/// A character as the server keeps it, read from its state file.
		/// </summary>
		JsonElement ServerCharacter(string persId)
		{
			// The state file is read again on every call. Clone copies the element so it stays
			// usable after the JsonDocument is disposed.
			using (var state = JsonDocument.Parse(File.ReadAllText(Path.Combine(dir_, "server", "lua-state.json"))))
			{
				return state.RootElement.GetProperty("characters").EnumerateArray()
					.Single(c => c.GetProperty("persId").GetString() == persId).Clone();
			}
		}

		int ServerSkin(string persId)
		{
			return ServerCharacter(persId).GetProperty("skinId").GetInt32();
		}

		bool Restore()
		{
			bool completed = false;
			// The handler is attached before TryResoreSession runs so that a completion during the
			// first frames is not missed. The result is hasSession as it stands when the check
			// reports.
			Session.SessionCheckingCompleted += () => completed = true;
			Session.TryResoreSession();
			RunFramesUntil(() => completed, TimeoutSeconds);
			return Session.hasSession;
		}

		/// <summary>
		/// What the realm and character windows do: enter the one realm, create a character and
		/// enter it.
		/// </summary>
		CharacterData EnterRealmAndCreate(string name)
		{
			// Fetches the realm list and enters its only realm; Single fails if the server lists
			// more than one.
			Assert.True(Session.ReadServers(Completed(Session.GetServers(), TimeoutSeconds)));
			Assert.True(Session.ReadServerEnter(Completed(Session.ServerEnter(Session.ServersInfo.realms.Values.Single()), TimeoutSeconds)));
			// A null name means a guest's blank character; ReadPres is given an empty string in
			// that case.
			CharacterData character = Session.ReadPres(Completed(Session.PersCreate(name), TimeoutSeconds), name ?? string.Empty);
			Assert.True(Completed(Session.PersEnter(character), TimeoutSeconds).success);
			return character;
		}

		/// <summary>
		/// What the sign-in window does with a remembered e-mail account.
		/// </summary>
		void SignIn(string command)
		{
			// Fills the persisted settings as the sign-in window would, then sends them with the
			// given command. Tests pass "registration" before the account exists and "login"
			// afterwards.
			PersistanceUserSettings settings;
			PersistanceManager.Get(out settings);
			settings.login = "hero@example.com";
			settings.password = "secret";
			settings.remember = true;
			Assert.True(Session.ReadLogin(Completed(Session.SendLogin(settings.login, settings.password, command, true), TimeoutSeconds)));
		}

		[Fact]
		public void GuestPlayRegistersAGuestAndEntersABlankCharacter()
		{
			Assert.True(Session.ReadGuestRegistration(Completed(Session.SendRegistrationGuest(), TimeoutSeconds)));
			var character = EnterRealmAndCreate(null);

			PersistanceUserSettings saved;
			PersistanceManager.Get(out saved);
			// Guest play must persist the guest flags, the remember flag, the entered character's
			// id and the current sid.
			Assert.True(saved.guestUser && saved.guestPers && saved.remember);
			Assert.Equal(character.characterId, saved.persId);
			Assert.Equal(Session.Data["sid"], saved.sesstionId);
		}

		[Fact]
		public void RegisterLogOutAndSignInEntersANamedCharacterWithASkin()
		{
			SignIn("registration");
			// The session is dropped between the two sign-ins, so the "login" call starts without
			// one.
			Session.DeleteSesstion();
			SignIn("login");
			var character = EnterRealmAndCreate("Hero");
			Assert.True(Completed(Session.SetSkin(5), TimeoutSeconds).success);

			Assert.True(Session.ReadServers(Completed(Session.GetServers(), TimeoutSeconds)));
			Assert.Equal("Hero", Session.ServersInfo.characters[character.characterId].name);
		}

		[Fact]
		public void AWrongPasswordIsRefusedWithTheServersMessage()
		{
			SignIn("registration");
			ErrorEventArguments error = null;
			// A refused login reaches HttpService's UnhandledError; the handler keeps the
			// arguments for the checks below.
			SingletonManager.Get<HttpService>().UnhandledError += (sender, e) => error = e;

			var task = Completed(Session.SendLogin("hero@example.com", "wrong", "login", false), TimeoutSeconds);

			Assert.False(Session.ReadLogin(task));
			Assert.Equal(task.status, error.ErrorCode);
			Assert.Contains("password", error.Message);
		}

		[Fact]
		public void AfterARestartOfTheMainMenuAnErrorIsShownOnce()
		{
			EnterMainMenu();
			GameState first = SingletonManager.Get<GameState>();
			GameStateSwitcher.LoadGameStateAsync(GameStateType.MainMenu);
			// Loading MainMenu again replaces the GameState singleton. Waiting until it differs
			// makes sure the restarted menu is the one in place before the error is provoked.
			RunFramesUntil(() => SingletonManager.Get<GameState>() != first, TimeoutSeconds);
			int shown = 0;
			// Counts error log lines that carry the refusal text. Exactly one must arrive; a
			// second would mean something from the first menu also reported it.
			Application.LogCallback count = (condition, stackTrace, type) =>
				shown += type == LogType.Error && condition == "Wrong e-mail or password" ? 1 : 0;
			Application.logMessageReceived += count;
			Completed(Session.SendLogin("nobody@example.com", "wrong", "login", false), TimeoutSeconds);
			Application.logMessageReceived -= count;
			Assert.Equal(1, shown);
			Assert.Equal("Wrong e-mail or password", DialogText());
		}

		[Fact]
		public void WithTwoRealmsTheRealmWindowListsThemAndEntersThePickedOne()
		{
			// This static flag makes the server list a second realm. The finally resets it because
			// EnterRealmAndCreate in other tests expects exactly one realm.
			LuaApi.SecondRealm = true;
			try
			{
				EnterMainMenu();
				SignIn("registration");
				new SelectRealmWindow().Start();
				List<UILabel> buttons = null;
				// Realm buttons are found by labels ending in "(0)", which appears to be the
				// character count of an empty realm. The loop waits until both are built.
				RunFramesUntil(() => (buttons = Engine.RootObjects.SelectMany(o => o.GetComponentsInChildren<UILabel>())
					.Where(l => l.text.EndsWith("(0)")).ToList()).Count == 2, TimeoutSeconds);
				Click(buttons[1]);
				// Clicking the second button ends with luaServer pointing at realm 2's endpoint;
				// the character is then created there.
				RunFramesUntil(() => Session.luaServer.EndsWith("/lua/2/"), TimeoutSeconds);
				Session.ReadPres(Completed(Session.PersCreate("Nova"), TimeoutSeconds), "Nova");

				Assert.True(Session.ReadServers(Completed(Session.GetServers(), TimeoutSeconds)));
				// After the click, the first realm still has no characters and the second has
				// exactly one.
				Assert.Equal(new[] { 0, 1 }, Session.ServersInfo.realms.Values.Select(r => r.Characters.Count));
				Assert.Equal("Nova", Session.ServersInfo.realms["2"].Characters.Single().name);
			}
			finally
			{
				LuaApi.SecondRealm = false;
			}
		}

		[Fact]
		public void TheSecondStarLightsTwoStarsAndSendsRatingTwo()
		{
			EnterMainMenu();
			SignIn("registration");
			var character = EnterRealmAndCreate("Hero");
			var window = new RateMeWindow();
			SingletonManager.Get<WindowsManager>().ToggleWindow(window);
			var view = Engine.RootObjects.SelectMany(o => o.GetComponentsInChildren<RateMeWindowHierarchy>()).Single();
			// One frame lets the freshly opened window set itself up before it is clicked.
			RunFrames(1);

			Click(view.Stars[1]);
			// 30 frames of 33 ms, about one second, let the stars settle before their alphas are
			// read; an alpha above 0.5 counts as lit.
			RunFrames(30);
			Assert.Equal(new[] { true, true, false, false, false }, view.Sprites.Select(sprite => sprite.color.a > 0.5f));
			view.MessageInput.value = "fine";
			Click(view.ButtonSend);
			// Polls the server's state file until the character's nested rating.rating field holds
			// 2.
			RunFramesUntil(() => ServerCharacter(character.characterId).GetProperty("rating").GetProperty("rating").GetInt32() == 2, TimeoutSeconds);
		}

		[Fact]
		public void ARestartRestoresTheSavedSessionWithoutSigningIn()
		{
			Assert.True(Session.ReadGuestRegistration(Completed(Session.SendRegistrationGuest(), TimeoutSeconds)));
			var character = EnterRealmAndCreate(null);
			object sid = Session.Data["sid"];

			// A restart: new singletons, same client folder, so the saved settings survive.
			StartGame();

			Assert.True(Restore());
			// An unchanged sid shows the saved session was reused without a new sign-in.
			Assert.Equal(sid, Session.Data["sid"]);
			Assert.Equal(character.characterId, Session.character.characterId);
		}

		[Fact]
		public void ARestartWithAnEndedSessionSignsInAgainWithTheSavedPassword()
		{
			SignIn("registration");
			var character = EnterRealmAndCreate("Hero");
			object sid = Session.Data["sid"];
			// A sign-in elsewhere ends the saved session.
			Assert.True(Completed(Session.SendLogin("hero@example.com", "secret", "login", false), TimeoutSeconds).success);

			StartGame();

			Assert.True(Restore());
			// A new sid with the same character shows the restore signed in again with the saved
			// password.
			Assert.NotEqual(sid, Session.Data["sid"]);
			Assert.Equal(character.characterId, Session.character.characterId);
		}

		[Fact]
		public void ARestartWhoseFallbackCharacterIsRefusedEndsWithoutASession()
		{
			SignIn("registration");
			EnterRealmAndCreate("Hero");
			// Another account's character is entered last, then the first account signs in again.
			Assert.True(Session.ReadLogin(Completed(Session.SendLogin("other@example.com", "secret", "registration", true), TimeoutSeconds)));
			EnterRealmAndCreate("Other");
			// This saves hero's credentials again, while the character last entered belongs to the
			// other account.
			SignIn("login");

			StartGame();

			// The saved character is not the account's, and a second blank one is refused.
			Assert.False(Restore());
		}

		[Fact]
		public void TheCharacterWindowCreatesANamedCharacterWithTheChosenSkin()
		{
			EnterMainMenu();
			SignIn("registration");
			EnterRealmAndCreate("Hero");
			bool completed = false;

			var view = OpenCharacterWindow(CreateCharacterWindow.Mode.CreateNormalCharacter, () => completed = true);
			// One toggle per selectable skin, each with its own preview actor only.
			UIToggle[] cells = view.GetComponentsInChildren<UIToggle>();
			Assert.Equal(ContentMap.Skins.Values.Count(skin => skin.selectable == 1), cells.Length);
			Assert.True(cells.Length > 1);
			Assert.All(cells, cell => Assert.Single(cell.GetComponentsInChildren<PlayerHierarchy>()));
			view.input.value = "Knight";
			// The second toggle is picked. The check below maps index 1 to a skin id through the
			// same selectable filter, so toggle order must follow ContentMap.Skins.Values.
			Click(cells[1]);
			Click(view.submit);
			RunFramesUntil(() => completed, TimeoutSeconds);

			Assert.Equal("Knight", Session.character.name);
			Assert.Equal(ContentMap.Skins.Values.Where(skin => skin.selectable == 1).ElementAt(1).id, ServerSkin(Session.character.characterId));
		}

		[Fact]
		public void AnEmptyNameIsRefusedWithTheGamesOwnMessage()
		{
			EnterMainMenu();
			SignIn("registration");
			EnterRealmAndCreate("Hero");

			var view = OpenCharacterWindow(CreateCharacterWindow.Mode.CreateNormalCharacter, () => { });
			// A skin is chosen but the name stays empty.
			Click(view.GetComponentsInChildren<UIToggle>()[0]);
			Click(view.submit);
			RunFramesUntil(() => DialogText() != null, TimeoutSeconds);

			// The text comes from the game's own localisation keyed by the error code, and the
			// server still holds only Hero, so nothing was created.
			Assert.Equal(Localisations.Get("Error_" + ErrorCode.ERR_INPUT_NAME_LENGTH), DialogText());
			Assert.True(Session.ReadServers(Completed(Session.GetServers(), TimeoutSeconds)));
			Assert.Equal(new[] { "Hero" }, Session.ServersInfo.characters.Values.Select(c => c.name));
		}

		[Fact]
		public void AGuestIsRenamedOnlyWithASkinChosen()
		{
			EnterMainMenu();
			Assert.True(Session.ReadGuestRegistration(Completed(Session.SendRegistrationGuest(), TimeoutSeconds)));
			var guest = EnterRealmAndCreate(null);
			bool completed = false;
			var view = OpenCharacterWindow(CreateCharacterWindow.Mode.SetNameAndSkin, () => completed = true);
			view.input.value = "Ranger";

			// With no skin chosen, the dialog is already there without running any frames.
			Click(view.submit);
			Assert.Equal(Localisations.Get("Error_" + ErrorCode.SkinNotSelected), DialogText());

			Click(view.GetComponentsInChildren<UIToggle>()[1]);
			Click(view.submit);
			RunFramesUntil(() => completed, TimeoutSeconds);
			Assert.True(Session.ReadServers(Completed(Session.GetServers(), TimeoutSeconds)));
			Assert.Equal("Ranger", Session.ServersInfo.characters[guest.characterId].name);
			Assert.Equal(ContentMap.Skins.Values.Where(skin => skin.selectable == 1).ElementAt(1).id, ServerSkin(guest.characterId));
		}
	}
}
