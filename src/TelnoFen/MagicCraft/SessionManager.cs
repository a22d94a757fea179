/*
 * Keeps the client's login session and its requests. SendLogin and SendRegistrationGuest go to the
 * auth url. ReadLogin and ReadGuestRegistration put the user id and sid into Data and, when
 * remembering, into the persisted settings. GetServers and ReadServers fill ServersInfo with
 * realms and their characters. ServerEnter records the chosen realm, and ReadServerEnter then
 * points luaServer at that realm's url. PersEnter records the chosen character. The persisted
 * settings object is shared by all these steps and saved after changes.
 */
using System;
using TelnoFen.MagicCraft.Authorization;
using TelnoFen.Utils;
using Interlace.Amf;
using UnityEngine;

namespace TelnoFen.MagicCraft
{
	public class SessionManager : Singleton
	{
		protected PersistanceUserSettings persistanceUserSettings_;

		public override void Init()
		{
			// Data must exist before ClearSesstion runs, because it calls Data.Clear.
			PersistanceManager.Get(out persistanceUserSettings_);
			Data = new StringDic();
			ClearSesstion();
		}

		public event EventHandler<SessionEventArgs> HandlServerEnter;

		public CharacterData character { get; private set; }

		public StringDic Data { get; private set; }

		public string luaServer { get { return luaServer_ ?? ServerConfig.AUTH_URL; } private set { luaServer_ = value; } }
		private string luaServer_;

		public RealmData realm { get; private set; }

		public ServerInfo ServersInfo { get; private set; }

		/// <summary>
		/// HttpService is looked up on each access instead of being kept in a field.
		/// </summary>
		protected HttpService HttpService { get { return SingletonManager.Get<HttpService>(); } }

		public virtual void ClearSesstion()
		{
			ServersInfo = null;
			// Until a realm is entered, requests go to the auth server, read when sending (rpc= is
			// applied after this Init); ReadServerEnter switches this to the realm url.
			luaServer = null;
			Data.Clear();
		}

		public HttpCommandTask GetServers()
		{
			return HttpService.Send("servers");
		}

		public bool ReadGuestRegistration(HttpCommandTask task)
		{
			int userId;
			string login;
			string password;
			string sessionId;

			// The && chain stops at the first failure, so a failed task or any missing field
			// leaves the settings untouched and returns false.
			if (task.success
				&& AmfHelper.TryGet(task.responseAmf, "user_id", out userId)
				&& AmfHelper.TryGet(task.responseAmf, "email", out login)
				&& AmfHelper.TryGet(task.responseAmf, "passwd", out password)
				&& AmfHelper.TryGet(task.responseAmf, "sid", out sessionId))
			{
				// A guest is always remembered: remember is set here and forceRemember is passed
				// below, so the sid is persisted too.
				persistanceUserSettings_.guestUser = true;
				persistanceUserSettings_.guestPers = true;
				persistanceUserSettings_.login = login;
				persistanceUserSettings_.password = password;
				persistanceUserSettings_.remember = true;
				SetSesstionUser(userId, sessionId, true);
				return true;
			}
			return false;
		}

		public bool ReadLogin(HttpCommandTask task)
		{
			int userId;
			string sessionId;

			if (task.success
				&& AmfHelper.TryGet(task.responseAmf, "user_id", out userId)
				&& AmfHelper.TryGet(task.responseAmf, "sid", out sessionId))
			{
				SetSesstionUser(userId, sessionId);
				return true;
			}
			return false;
		}

		public bool ReadServerEnter(HttpCommandTask task)
		{
			if (task.success
				&& AmfHelper.TryGet(task.responseAmf, "url", out realm.url))
			{
				luaServer = realm.url;
				return true;
			}
			else
			{
				return false;
			}
		}

		public CharacterData ReadPres(HttpCommandTask task, string name)
		{
			string characterId;

			// Only the presence of pers_id is checked, not task.success; the name comes from the
			// caller, not from the response.
			if (AmfHelper.TryGet(task.responseAmf, "pers_id", out characterId))
			{
				return new CharacterData
				{
					characterId = characterId,
					name = name,
				};
			}
			return null;
		}

		public bool ReadServers(HttpCommandTask task)
		{
			// ServersInfo is replaced before parsing, so a failed parse leaves an empty ServerInfo
			// rather than the previous list.
			ServersInfo = new ServerInfo();

			if (task.responseAmf == null) {
				Log.Warning ("task.responseAmf is null");
			}

			AmfArray serverList;
			// The TryGet result is ignored; the null check below relies on a missing key leaving
			// the array null.
			AmfHelper.TryGet(task.responseAmf, "server_list", out serverList);

			AmfArray charList;
			AmfHelper.TryGet(task.responseAmf, "pers_list", out charList);

			if (serverList == null || charList == null)
			{
				return false;
			}

			// Realms are read first because the character loop looks up each character's realm by
			// realmId.
			foreach (AmfObject realmObj in serverList.DenseElements)
			{
				var realm = new RealmData();
				AmfHelper.TryGet(realmObj, "location", out realm.location);
				AmfHelper.TryGet(realmObj, "id", out realm.id);
				AmfHelper.TryGet(realmObj, "name", out realm.name);
				Log.Info("read Realm {0}", ArrayUtils.ArrayToString(realmObj.Properties, ", "));

				ServersInfo.realms.Add(realm.id, realm);
			}

			foreach (AmfObject characterObj in charList.DenseElements)
			{
				var character = new CharacterData();
				AmfHelper.TryGet(characterObj, "server_id", out character.realmId);
				AmfHelper.TryGet(characterObj, "pers_id", out character.characterId);
				AmfHelper.TryGet(characterObj, "name", out character.name);
				Log.Info("read Character {0}", ArrayUtils.ArrayToString(characterObj.Properties, ", "));

				ServersInfo.characters.Add(character.characterId, character);
				// Each character is also attached to its realm, so its server_id must match a
				// realm from server_list.
				ServersInfo.realms[character.realmId].Characters.Add(character);
			}
			return true;
		}

		public HttpCommandTask SendLogin(string login, string password, string command, bool addLocale)
		{
			StringDic data = HttpService.BuildRequest(command);
			if (addLocale)
			{
				AddLocale(data);
			}
			data["email"] = login;
			data["passwd"] = password;
			data["pf"] = CompileConstants.PLATFORM;
			// Login always targets AUTH_URL explicitly, whatever luaServer currently holds.
			return HttpService.Send(data, ServerConfig.AUTH_URL);
		}

		public HttpCommandTask SendRegistrationGuest()
		{
			StringDic data = HttpService.BuildRequest("registration_guest");
			AddLocale(data);
			data["pf"] = CompileConstants.PLATFORM;
			return HttpService.Send(data, ServerConfig.AUTH_URL);
		}

		public HttpCommandTask ServerEnter(string realmId)
		{
			RealmData realm;
			// Returns null before ReadServers has run or for an unknown id, so callers must handle
			// a null task.
			if (ServersInfo != null && ServersInfo.realms.TryGetValue(realmId, out realm))
			{
				return ServerEnter(realm);
			}
			return null;
		}

		public HttpCommandTask ServerEnter(RealmData realm)
		{
			// The realm is stored before the request so ReadServerEnter can write the returned url
			// into it.
			SetSesstionRealm(realm);
			StringDic data = HttpService.BuildRequest("server_enter");
			data["server_id"] = realm.id;
			return HttpService.Send(data);

		}

		internal void DeleteSesstion()
		{
			ClearSesstion();
			// Settings are reset to a new object, but the language survives the reset.
			var locale = persistanceUserSettings_.lang;
			persistanceUserSettings_ = new PersistanceUserSettings();
			persistanceUserSettings_.lang = locale;

			PersistanceManager.Save(persistanceUserSettings_);
		}

		internal HttpCommandTask PersCreate(string characterName)
		{
			StringDic data = HttpService.BuildRequest("pers_create");
			// With a null name the request is sent without a name field.
			if (characterName != null)
			{
				data["name"] = characterName;
			}
			return HttpService.Send(data);
		}

		internal HttpCommandTask PersEnter(CharacterData character)
		{
			SetSesstionPers(character);
			return HttpService.Send("pers_enter");
		}

		internal HttpCommandTask SetPersName(string characterName)
		{
			StringDic data = HttpService.BuildRequest("set_name");
			data["name"] = characterName;
			return HttpService.Send(data);
		}

		internal HttpCommandTask SetSkin(int skinId)
		{
			StringDic data = HttpService.BuildRequest("set_skin");
			data["skin_id"] = skinId;
			return HttpService.Send(data);
		}

		protected void SetSesstionUser(int userId, string sessionId, bool forceRemember = false)
		{
			Data["user_id"] = userId;
			Data["sid"] = sessionId;

			// Values are persisted if the caller forces it or the user chose remember; otherwise
			// they live only in Data.
			if (forceRemember || persistanceUserSettings_.remember)
			{
				persistanceUserSettings_.userId = userId.ToString();
				persistanceUserSettings_.sesstionId = sessionId;
				PersistanceManager.Save(persistanceUserSettings_);
			}
		}

		private void AddLocale(StringDic data)
		{
			// A Russian system language gives ru_RU; any other language gives en_US.
			data["locale"] = Application.systemLanguage == SystemLanguage.Russian ? "ru_RU" : "en_US";
		}

		private void SetSesstionPers(CharacterData character)
		{
			this.character = character;
			Data["pers_id"] = character.characterId;

			// A character with a null or empty name is marked as a guest character.
			persistanceUserSettings_.guestPers = string.IsNullOrEmpty(character.name);

			if (persistanceUserSettings_.remember)
			{
				persistanceUserSettings_.persId = character.characterId;
			}
			// The settings are saved whether or not remember is set; only persId depends on it.
			PersistanceManager.Save(persistanceUserSettings_);
		}

		private void SetSesstionRealm(RealmData realm)
		{
			this.realm = realm;

			// Both the realm save and the HandlServerEnter event happen only when remember is set.
			if (persistanceUserSettings_.remember)
			{
				persistanceUserSettings_.realmId = realm.id;
				PersistanceManager.Save(persistanceUserSettings_);

				if (HandlServerEnter != null)
				{
					HandlServerEnter(this, new SessionEventArgs(realm));
				}
			}
		}
	}
}
