/*
 * Asks the player to rate the game. A star sets the rating, from 1, and lights the stars up to its
 * index, from 0: up to the fourth star a comment form appears whose send button reports the rating
 * with the comment; after the fifth the hierarchy's animation ends in SendExternal, which opens the
 * store page and reports the rating. Refusing reports a refusal.
 * Each answer turns the prompt off for this run and closes the window.
 */
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Managers;
using UnityEngine;

namespace TelnoFen.MagicCraft
{
	public class RateMeWindow : GameWindow
	{
		private readonly RateMeWindowHierarchy windowHierarchy_;
		private int rating_;

		public RateMeWindow()
			: base(true, true)
		{
			PrefabsManager prefabsManager;
			NGUIManager nguiManager;
			SingletonManager.Get(out prefabsManager);
			SingletonManager.Get(out nguiManager);

			prefabsManager.Load(PrefabHolders.NGuiPrefabsHolder);

			windowHierarchy_ = prefabsManager.InstantiateNGUIIn<RateMeWindowHierarchy>(
				PrefabNamesNGUI.UIRateMeWindow,
				nguiManager.UiRoot.gameObject);

			for (int i = 0; i < windowHierarchy_.Stars.Length; i++)
			{
				int rating = i + 1;
				EventDelegate.Set(windowHierarchy_.Stars[i].onClick, () => SetRating(rating));
			}
			EventDelegate.Set(windowHierarchy_.MessageInput.onChange, windowHierarchy_.ActionUpdateButtonEnable);
			EventDelegate.Set(windowHierarchy_.SendExternal, SendExternal);
			EventDelegate.Set(windowHierarchy_.ButtonSend.onClick, SendInternal);
			EventDelegate.Set(windowHierarchy_.ButtonRefuse.onClick, Refuse);

			SetContent(windowHierarchy_.transform, true, true);
		}

		private void SetRating(int rating)
		{
			rating_ = rating;
			windowHierarchy_.UpdateStars(rating - 1);
		}

		private void SendExternal()
		{
			Application.OpenURL(ContentMap.ClientSettings.RateURL);
			var request = SingletonManager.Get<HttpService>().BuildRequest(LuaServerCommands.APP_RATING_EXTERNAL);
			request[LuaServerKeys.RATE_RATING] = rating_;
			Answer(request);
		}

		private void SendInternal()
		{
			var request = SingletonManager.Get<HttpService>().BuildRequest(LuaServerCommands.APP_RATING_INTERNAL);
			request[LuaServerKeys.RATE_RATING] = rating_;
			request["comment"] = windowHierarchy_.rate_text;
			Answer(request);
		}

		private void Refuse()
		{
			Answer(SingletonManager.Get<HttpService>().BuildRequest(LuaServerCommands.APP_RATING_REFUSAL));
		}

		private void Answer(StringDic request)
		{
			SingletonManager.Get<HttpService>().Send(request);
			SingletonManager.Get<RateManager>().disabled = true;
			if (Visible)
			{
				SingletonManager.Get<WindowsManager>().ToggleWindow(this);
			}
		}
	}
}
