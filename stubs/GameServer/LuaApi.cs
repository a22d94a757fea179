// Stand-in for the game's Lua HTTP API (auth server and realm server in one): a POST body is one
// AMF3 object holding the command name under "cmd", the session fields (user_id, sid, pers_id) and
// the command's own fields. The reply is one AMF3 object with "status" (0, or an ErrorCode value
// or another refusal code, then with "error" holding a message) and the command's fields, typed
// as the client unboxes them. State lives in memory and in DataDir/lua-state.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using Interlace.Amf;

namespace GameServer
{
	public static partial class LuaApi
	{
		/// <summary>
		/// Refusal for a wrong e-mail or password; ErrorCode has none, so the client shows the
		/// message given with it.
		/// </summary>
		const int ERR_WRONG_LOGIN = 604;
		/// <summary>
		/// Refusal for an unknown command, realm, character or fork.
		/// </summary>
		const int ERR_BAD_REQUEST = 400;

		const string REALM_ID = "1";
		const string SECOND_REALM_ID = "2";

		/// <summary>
		/// Serve a second realm too (--second-realm), at /lua/2/; the first is at /lua/.
		/// </summary>
		public static bool SecondRealm;

		static readonly object lock_ = new object();
		static readonly Dictionary<string, Func<Call, Dictionary<string, object>>> commands_ =
			new Dictionary<string, Func<Call, Dictionary<string, object>>>
			{
				{ "ping", Ping },
				{ "login", Login },
				{ "registration_guest", RegistrationGuest },
				{ "registration", Registration },
				{ "email_confirm", EmailConfirm },
				{ "password_reset", PasswordReset },
				{ "servers", Servers },
				{ "server_enter", ServerEnter },
				{ "pers_create", PersCreate },
				{ "pers_enter", PersEnter },
				{ "set_name", SetName },
				{ "set_skin", SetSkin },
				{ "sync", Sync },
				{ "island_chunks_all", IslandChunksAll },
				{ "other_player_island_chunks", OtherPlayerIslandChunks },
				{ "island_actions", IslandActions },
				{ "craft_get_instant_result", CraftGetInstantResult },
				{ "logout", Logout },
				{ "app_rating_internal", AppRatingInternal },
				{ "app_rating_external", AppRatingExternal },
				{ "app_rating_refusal", AppRatingRefusal },
				{ "pvp_instances", PvpInstances },
				{ "pvp_entry", PvpEntry },
				{ "pvp_check", PvpCheck },
			};

		static string dataDir_;
		static State state_;

		/// <summary>
		/// Folder of the state file: Program.DataDir (--data) unless set here. Setting it drops the
		/// state in memory, so the next command reads that folder's file.
		/// </summary>
		public static string DataDir
		{
			get { return dataDir_ ?? Program.DataDir; }
			set
			{
				lock (lock_)
				{
					dataDir_ = value;
					state_ = null;
				}
			}
		}

		public static void Handle(HttpListenerContext ctx)
		{
			byte[] body;
			try
			{
				var input = new MemoryStream();
				ctx.Request.InputStream.CopyTo(input);
				var request = (AmfObject)AmfReader.Read(input.ToArray());
				string realmUrl = string.Format("http://{0}/lua/", ctx.Request.Url.Authority);
				string realm = ctx.Request.Url.AbsolutePath.Substring("/lua/".Length).Trim('/');
				body = AmfWriter.Write(Answer(request, realmUrl, realm.Length == 0 ? REALM_ID : realm));
			}
			catch (Exception e)
			{
				Console.WriteLine("lua: bad request: " + e.Message);
				ctx.Response.StatusCode = 400;
				body = new byte[0];
			}
			ctx.Response.ContentType = "application/x-amf";
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		}

		static Dictionary<string, object> Answer(AmfObject request, string realmUrl, string realm)
		{
			var call = new Call { args = request, realmUrl = realmUrl, realm = realm };
			string command = call.Str("cmd");
			lock (lock_)
			{
				if (state_ == null)
					state_ = State.Load(DataDir);
				try
				{
					Func<Call, Dictionary<string, object>> handler;
					if (!commands_.TryGetValue(command ?? string.Empty, out handler))
						throw new Refusal(ERR_BAD_REQUEST, "Unknown command " + command);
					if (state_.maintenance)
						throw new Refusal((int)ErrorCode.ERR_PROJECT_MAINTENANCE, "Maintenance");

					var reply = handler(call);
					reply["status"] = 0;
					if (command != "ping")
						state_.Save(DataDir);
					return reply;
				}
				catch (Refusal refusal)
				{
					Console.WriteLine("lua: {0} refused: {1} {2}", command, refusal.code, refusal.Message);
					return new Dictionary<string, object> { { "status", refusal.code }, { "error", refusal.Message } };
				}
			}
		}

		static Dictionary<string, object> Ping(Call call)
		{
			// A ping with a session checks it: a saved session is restored only when this passes.
			if (call.Str("sid") != null)
				RequireUser(call);
			return new Dictionary<string, object>();
		}

		static Dictionary<string, object> Login(Call call)
		{
			string email = call.Str("email") ?? string.Empty;
			var account = state_.accounts.FirstOrDefault(a => string.Equals(a.email, email, StringComparison.OrdinalIgnoreCase));
			if (account == null || account.password != call.Str("passwd"))
				throw new Refusal(ERR_WRONG_LOGIN, "Wrong e-mail or password");
			if (account.blocked)
				throw new Refusal((int)ErrorCode.ERR_USER_BLOCKED, "User blocked");
			return new Dictionary<string, object> { { "user_id", account.userId }, { "sid", NewSession(account) } };
		}

		static Dictionary<string, object> RegistrationGuest(Call call)
		{
			var account = new Account { userId = state_.nextUserId++, guest = true, password = NewToken(4) };
			account.email = string.Format("guest{0}@guest.local", account.userId);
			state_.accounts.Add(account);
			return new Dictionary<string, object>
			{
				{ "user_id", account.userId }, { "email", account.email }, { "passwd", account.password }, { "sid", NewSession(account) },
			};
		}

		static Dictionary<string, object> Registration(Call call)
		{
			var account = new Account();
			SetCredentials(account, call);
			account.userId = state_.nextUserId++;
			state_.accounts.Add(account);
			return new Dictionary<string, object> { { "user_id", account.userId }, { "sid", NewSession(account) } };
		}

		/// <summary>
		/// Gives the session's (guest) account an e-mail and password, keeping its characters.
		/// </summary>
		static Dictionary<string, object> EmailConfirm(Call call)
		{
			var account = RequireUser(call);
			SetCredentials(account, call);
			return new Dictionary<string, object> { { "user_id", account.userId }, { "sid", NewSession(account) } };
		}

		static void SetCredentials(Account account, Call call)
		{
			string email = call.Str("email") ?? string.Empty;
			string password = call.Str("passwd") ?? string.Empty;
			if (email.Length < 3)
				throw new Refusal((int)ErrorCode.ERR_INPUT_EMAIL_LENGTH, "E-mail too short");
			int at = email.IndexOf('@');
			if (at < 1 || email.IndexOf('.', at) < 0)
				throw new Refusal((int)ErrorCode.ERR_INPUT_EMAIL_FORMAT, "Wrong e-mail format");
			if (state_.accounts.Any(a => a != account && string.Equals(a.email, email, StringComparison.OrdinalIgnoreCase)))
				throw new Refusal((int)ErrorCode.ERR_INPUT_EMAIL_UNIQUE, "E-mail already registered");
			if (password.Length < 4)
				throw new Refusal((int)ErrorCode.ERR_INPUT_PASSWD_LENGTH, "Password too short");
			account.guest = false;
			account.email = email;
			account.password = password;
		}

		/// <summary>
		/// Nothing is mailed from here; the reply only says whether the e-mail is known.
		/// </summary>
		static Dictionary<string, object> PasswordReset(Call call)
		{
			string email = call.Str("email") ?? string.Empty;
			if (!state_.accounts.Any(a => string.Equals(a.email, email, StringComparison.OrdinalIgnoreCase)))
				throw new Refusal(ERR_WRONG_LOGIN, "Unknown e-mail");
			return new Dictionary<string, object>();
		}

		static Dictionary<string, object> Servers(Call call)
		{
			var account = RequireUser(call);
			var realms = new List<object> { new Dictionary<string, object> { { "id", REALM_ID }, { "name", "Local" }, { "location", "127.0.0.1" } } };
			if (SecondRealm)
				realms.Add(new Dictionary<string, object> { { "id", SECOND_REALM_ID }, { "name", "Second" }, { "location", "127.0.0.1" } });
			var characters = state_.characters.Where(c => c.userId == account.userId)
				.Select(c => (object)new Dictionary<string, object> { { "server_id", c.realmId ?? REALM_ID }, { "pers_id", c.persId }, { "name", c.name } })
				.ToList();
			return new Dictionary<string, object> { { "server_list", realms }, { "pers_list", characters } };
		}

		static Dictionary<string, object> ServerEnter(Call call)
		{
			RequireUser(call);
			string realm = call.Str("server_id");
			if (realm != REALM_ID && !(SecondRealm && realm == SECOND_REALM_ID))
				throw new Refusal(ERR_BAD_REQUEST, "Unknown realm " + realm);
			return new Dictionary<string, object> { { "url", realm == REALM_ID ? call.realmUrl : call.realmUrl + realm + "/" } };
		}

		/// <summary>
		/// Without a name, or with an empty one, the character gets a blank name: the first
		/// character of an account may be made so (guest play, and a restored session whose
		/// account has none yet); a further one, which the player names, must not be empty.
		/// </summary>
		static Dictionary<string, object> PersCreate(Call call)
		{
			var account = RequireUser(call);
			string name = call.Str("name");
			if (name != null && name.Trim().Length == 0 && state_.characters.Any(c => c.userId == account.userId))
				throw new Refusal((int)ErrorCode.ERR_INPUT_NAME_LENGTH, "Empty name");
			var character = new Character
			{
				persId = (state_.nextPersId++).ToString(),
				userId = account.userId,
				realmId = call.realm,
				name = name ?? string.Empty,
				skinId = DEFAULT_SKIN,
			};
			GiveStartingSlots(character);
			state_.characters.Add(character);
			return new Dictionary<string, object> { { "pers_id", character.persId } };
		}

		static Dictionary<string, object> PersEnter(Call call)
		{
			RequirePers(call);
			return new Dictionary<string, object>();
		}

		static Dictionary<string, object> SetName(Call call)
		{
			var character = RequirePers(call);
			string name = call.Str("name") ?? string.Empty;
			if (name.Trim().Length == 0)
				throw new Refusal((int)ErrorCode.ERR_INPUT_NAME_LENGTH, "Empty name");
			character.name = name;
			return new Dictionary<string, object>();
		}

		static Dictionary<string, object> SetSkin(Call call)
		{
			RequirePers(call).skinId = call.Int("skin_id");
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// The account of the request's session: the sid must be the account's current one and
		/// belong to the request's user_id.
		/// </summary>
		static Account RequireUser(Call call)
		{
			string sid = call.Str("sid");
			int userId;
			if (sid == null || !state_.sessions.TryGetValue(sid, out userId))
				throw new Refusal((int)ErrorCode.ERR_SESSION_EXPIRED, "Session expired");
			if (userId != call.Int("user_id"))
				throw new Refusal((int)ErrorCode.ERR_SESSION_MISMATCH, "Session mismatch");
			var account = state_.accounts.First(a => a.userId == userId);
			if (account.blocked)
				throw new Refusal((int)ErrorCode.ERR_USER_BLOCKED, "User blocked");
			return account;
		}

		static Character RequirePers(Call call)
		{
			var account = RequireUser(call);
			string persId = call.Str("pers_id");
			var character = state_.characters.FirstOrDefault(c => c.persId == persId && c.userId == account.userId);
			if (character == null)
				throw new Refusal((int)ErrorCode.ERR_SESSION_MISMATCH, "No character " + persId + " in this session");
			return character;
		}

		/// <summary>
		/// One session per account: a new sign-in ends the one before it.
		/// </summary>
		static string NewSession(Account account)
		{
			foreach (var old in state_.sessions.Where(s => s.Value == account.userId).Select(s => s.Key).ToList())
				state_.sessions.Remove(old);
			string sid = NewToken(16);
			state_.sessions[sid] = account.userId;
			return sid;
		}

		static string NewToken(int bytes)
		{
			return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
		}

		/// <summary>
		/// One request's fields, read with the types the client sends.
		/// </summary>
		class Call
		{
			public AmfObject args;
			public string realmUrl;
			/// <summary>
			/// The realm whose address the request came to.
			/// </summary>
			public string realm;

			public string Str(string key)
			{
				return Str(args, key);
			}

			public int Int(string key)
			{
				return Int(args, key);
			}

			public static string Str(AmfObject obj, string key)
			{
				object value;
				return obj != null && obj.Properties.TryGetValue(key, out value) && value != null ? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : null;
			}

			public static int Int(AmfObject obj, string key)
			{
				object value;
				return obj != null && obj.Properties.TryGetValue(key, out value) && value != null ? Convert.ToInt32(value) : 0;
			}

			public static double Double(AmfObject obj, string key)
			{
				object value;
				return obj != null && obj.Properties.TryGetValue(key, out value) && value != null ? Convert.ToDouble(value) : 0;
			}
		}

		class Refusal : Exception
		{
			public readonly int code;

			public Refusal(int code, string message)
				: base(message)
			{
				this.code = code;
			}
		}
	}
}
