/*
 * Runs character creation, or naming plus skin choice, and chains the server requests that follow.
 * Start either submits at once in blank-name mode or builds a panel with one toggle per selectable
 * skin, each holding a 3D preview actor. Toggling records the chosen skin id in selectedSkin, and
 * Submit reads it later. Creation requests are chained in order: PersCreate, then reading the
 * character, PersEnter, and SetSkin unless the name is blank, before ReportCompleted. In
 * SetNameAndSkin mode the chain is SetPersName, then SetSkin. A failed request ends its chain and
 * leaves the window as it is.
 */
using System;
using UnityEngine;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.GameStates;
using TelnoFen.Utils.Unity;

namespace TelnoFen.MagicCraft.Authorization
{
	public class CreateCharacterWindow : AuthGameWindow
	{
		public enum Mode
		{
			CreateCharaterWithBlankName,
			CreateNormalCharacter,
			SetNameAndSkin,
		}

		public Mode mode;

		PlayerManagerBase playerManager_;
		CreateCharacterWindowHierarchy hierarchy_;
		UIToggle skinCellPrefab_;
		/// <summary>
		/// -1 means no skin has been chosen yet; SetNameAndSkin mode shows an error instead of
		/// submitting while it is below zero.
		/// </summary>
		int selectedSkin = -1;
		DefaultSkinSelectorHierarchy defaultSkinSelectorHierarchy_;

		public override void Start()
		{
			// Blank-name mode builds no UI and opens no window, and its chain never sends a skin.
			if(mode == Mode.CreateCharaterWithBlankName)
			{
				Submit();
				return;
			}

			// The panel, skin cells and preview actors are built once; a later Start only rewires
			// the button and opens the window again.
			if(hierarchy_ == null)
			{
				prefabsManager.Load(PrefabHolders.ActorsPrefabsHolder);

				defaultSkinSelectorHierarchy_ = prefabsManager.Instantiate<DefaultSkinSelectorHierarchy>(PrefabNames.DefaultSkinSelector);

				hierarchy_ = prefabsManager.InstantiateNGUIIn<CreateCharacterWindowHierarchy>(PrefabNamesNGUI.UIAuthCreateCharacterPanel, conteiner);
				hierarchy_.message.text = Localisations.Get("UI_CreateNewCharaterMessage");
				hierarchy_.help.text = Localisations.Get("UI_CreateNewCharaterHelp");
				hierarchy_.submitText.text = Localisations.Get(Localisations.Enter);

				SingletonManager.Get(out playerManager_);

				selectedSkin = -1;
				// Only skins whose selectable flag equals 1 get a cell; i counts those cells only.
				int i = 0;
				foreach(var skin in ContentMap.Skins.Values)
				{
					if(skin.selectable == 1)
					{
						AddSkin(skin, i);
						i++;
					}
				}

				SetContent(hierarchy_.gameObject.transform, true, true);
			}

			// EventDelegate.Set replaces the button's existing handlers, and the view handler is
			// removed before it is added, so calling Start again runs neither twice.
			EventDelegate.Set(hierarchy_.submit.onClick, Submit);
			ViewChanged -= CreateCharacterWindow_ViewChanged;
			ViewChanged += CreateCharacterWindow_ViewChanged;
			Open();
		}

		void CreateCharacterWindow_ViewChanged(object sender, TelnoFen.Infrastructure.BoolEventArguments e)
		{
			if(defaultSkinSelectorHierarchy_ != null)
			{
				defaultSkinSelectorHierarchy_.gameObject.SetActive(Visible);
			}
		}

		void AddSkin(SkinsEntries skin, int index)
		{
			GameObject toggleGo;
			// The first skin uses the panel's own skinCell as its cell, and that cell also becomes
			// the template. Every later skin clones the template under the same parent.
			if(skinCellPrefab_ == null)
			{
				skinCellPrefab_ = hierarchy_.skinCell;
				toggleGo = skinCellPrefab_.gameObject;
			}
			else
			{
				toggleGo = (GameObject)GameObject.Instantiate(skinCellPrefab_.gameObject);
				toggleGo.transform.SetParent(skinCellPrefab_.transform.parent, false);
				// The clone copies the template's preview actor too; only its own skin's stays.
				GameObject.Destroy(toggleGo.GetComponentInChildren<PlayerHierarchy>(true).gameObject);
			}

			var uiToggle = toggleGo.GetComponent<UIToggle>();

			// onChange fires on both check and uncheck; SetSkin records the id only when the
			// toggle turns on.
			EventDelegate.Set(uiToggle.onChange, () => SetSkin(uiToggle, skin.id));
			var actor = playerManager_.AddSkinActor(skin.id);
			actor.Build(Vector3.zero);
			actor.AddBody(0);
			actor.SetSkin(skin.id);
			actor.GameObject.transform.SetParent(toggleGo.gameObject.transform, false);
			// The preview actor is offset and scaled by 100 inside the cell, and all of its
			// objects are moved to layer 9.
			actor.GameObject.transform.localPosition = new Vector3(0, -94, 0f);
			actor.GameObject.transform.localScale = Vector3.one * 100f;
			GameObjectUtils.SetLayerRecursive(actor.GameObject, 9);
		}

		void HandleEnterTaskCompleted(object sender, EventArgs e)
		{
			var task = (HttpCommandTask)sender;

			// After the new character is entered, blank-name mode finishes. Other modes still send
			// the selected skin.
			if(task.success)
			{
				if(mode == Mode.CreateCharaterWithBlankName)
				{
					ReportCompleted();
				}
				else
				{
					SendSkin();
				}
			}
		}

		void HandleSetSkin(object sender, EventArgs e)
		{
			var task = (HttpCommandTask)sender;
			if(task.success)
			{
				ReportCompleted();
			}
		}

		void HandlePersCreate(object sender, EventArgs e)
		{
			var task = (HttpCommandTask)sender;
			if(task.success)
			{
				// A blank-name creation passes an empty desired name to ReadPres instead of
				// reading the input field.
				string realmDesiredName = mode == Mode.CreateCharaterWithBlankName
					? String.Empty
					: hierarchy_.input.value;

				CharacterData character = sessionManager.ReadPres(task, realmDesiredName);
				HttpCommandTask enterTask = sessionManager.PersEnter(character);
				enterTask.Completed += HandleEnterTaskCompleted;
			}
		}

		/// <summary>
		/// The SetNameAndSkin path sends the skin only after the name request succeeds.
		/// </summary>
		void SendSkin(object sender, EventArgs args)
		{
			var task = (HttpCommandTask)sender;
			if(task.success)
			{
				SendSkin();
			}
		}

		void SendSkin()
		{
			var task = sessionManager.SetSkin(selectedSkin);
			task.Completed += HandleSetSkin;
		}

		void SetSkin(UIToggle uiToggle, int id)
		{
			if(uiToggle.value)
			{
				selectedSkin = id;
			}
		}

		void Submit()
		{
			switch(mode)
			{
			case Mode.SetNameAndSkin:
				if(selectedSkin >= 0)
				{
					HttpCommandTask task = sessionManager.SetPersName(hierarchy_.input.value);
					task.Completed += SendSkin;
				}
				else
				{
					SingletonManager.Get<DialogueManager>().HandleError(ErrorCode.SkinNotSelected, string.Empty);
				}
				break;
			case Mode.CreateCharaterWithBlankName:
			{
				HttpCommandTask task = sessionManager.PersCreate(null);
				task.Completed += HandlePersCreate;
			}
			break;
			case Mode.CreateNormalCharacter:
			{
				HttpCommandTask task = sessionManager.PersCreate(hierarchy_.input.value);
				task.Completed += HandlePersCreate;
			}
			break;
			}
		}
	}
}
