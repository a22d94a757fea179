/*
 * Decides how a realm's characters are offered to the player. With no characters it raises
 * CreateNewCharacterAuto, and with one unnamed character it enters that character directly.
 * Otherwise it lists the characters in a grid with a create-new button that raises
 * CreateNewCharacterByUser. Entering a character sends PersEnter and reports completion only when
 * that request succeeds.
 */
using System;
using UnityEngine;

namespace TelnoFen.MagicCraft.Authorization
{
	public class SelectCharacterWindow : SelectAuthWindow
	{
		internal event Action CreateNewCharacterByUser;
		internal event Action CreateNewCharacterAuto;

		public override void Start()
		{
			if(sessionManager.realm.Characters.Count > 0)
			{
				// A lone character with an empty name is entered without showing the window.
				if(sessionManager.realm.Characters.Count == 1 && string.IsNullOrEmpty(sessionManager.realm.Characters[0].name))
				{
					SelectCharacter(sessionManager.realm.Characters[0]);
				}
				else
				{
					BuildGrid();
					foreach(var character in sessionManager.realm.Characters)
					{
						var title = character.name;
						// The per-iteration copy gives each button's lambda its own character.
						var lambda = character;
						grid.AddButton(title, () => SelectCharacter(lambda));
					}

					grid.AddButton(Localisations.Get(Localisations.UI_Auth_CreateNewCharacter), () => CreateNewCharacterByUser());

					Open();
				}
			}
			else
			{
				CreateNewCharacterAuto();
			}
		}

		void SelectCharacter(CharacterData character)
		{
            HttpCommandTask task = sessionManager.PersEnter(character);
			task.Completed += HttpService_ServerResponse;
		}
		
		void HttpService_ServerResponse(object sender, EventArgs e)
		{
			var task = (HttpCommandTask)sender;
			// The handler unsubscribes itself, so each task reports at most once.
			task.Completed -= HttpService_ServerResponse;
			if(task.success)
			{
				Log.Info("Select character {0}", sessionManager.character.name);
				ReportCompleted();
			}
		}
	}
}
