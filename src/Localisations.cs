/*
 * Localised texts. Get looks a key up in the lang_texts table of the loaded content map (which is
 * already in the chosen language), then in the built-in vocabulary, and gives the key itself when
 * neither has it. The vocabulary holds the few texts needed before content exists (no internet,
 * outdated client, failed download, a lost guest session, the restart button), in the saved
 * language or, before one is saved, the system's.
 */
using System.Collections.Generic;
using TelnoFen;
using TelnoFen.MagicCraft.Content;
using UnityEngine;

public static class Localisations
{
	public const string Enter = "Enter";
	public const string UI_Auth_CreateNewCharacter = "UI_Auth_CreateNewCharacter";
	public const string UI_Auth_LogoutConfirm = "UI_Auth_LogoutConfirm";
	public const string UI_Auth_ThanksForRegistration = "UI_Auth_ThanksForRegistration";

	private static readonly Dictionary<string, string> english_ = new Dictionary<string, string>
	{
		{ "Obsolete_Version_Android", "This version of the game is out of date. Please install the new one." },
		{ "Error_No_Internet_Connection", "No internet connection. Check your network and try again." },
		{ "Error_DownloadFile", "A game file failed to download:" },
		{ "Error_GuestSessionRestore", "Your guest session could not be restored." },
		{ "UI_RestartButton", "Restart" },
	};

	private static readonly Dictionary<string, string> russian_ = new Dictionary<string, string>
	{
		{ "Obsolete_Version_Android", "Эта версия игры устарела. Установите новую." },
		{ "Error_No_Internet_Connection", "Нет подключения к интернету. Проверьте сеть и попробуйте снова." },
		{ "Error_DownloadFile", "Не удалось скачать файл игры:" },
		{ "Error_GuestSessionRestore", "Не удалось восстановить гостевую сессию." },
		{ "UI_RestartButton", "Перезапуск" },
	};

	public static Dictionary<string, string> vocabulary
	{
		get
		{
			PersistanceUserSettings settings;
			PersistanceManager.Get(out settings);
			string lang = string.IsNullOrEmpty(settings.lang)
				? (Application.systemLanguage == SystemLanguage.Russian ? "ru" : "en")
				: settings.lang;
			return lang == "ru" ? russian_ : english_;
		}
	}

	public static string Get(string key)
	{
		LangTextsEntry entry;
		if (ContentMapHardCoded.LangTexts != null && ContentMapHardCoded.LangTexts.TryGetValue(key, out entry))
			return entry.text;

		string text;
		if (vocabulary.TryGetValue(key, out text))
			return text;

		return key;
	}
}
