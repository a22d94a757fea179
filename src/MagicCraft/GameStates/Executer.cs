/*
 * Loads the first game state at startup: Enter, or in editor builds a state saved in PlayerPrefs,
 * defaulting to Enter.
 */
using TelnoFen.MagicCraft.GameStates;
using UnityEngine;

namespace MagicCraft.GameStates
{
    public class Executer : MonoBehaviour
	{		
		void Start()
		{
			GameStateType gameStateType = GameStateType.Enter;
			if (CompileConstants.EDITOR)
			{
				gameStateType = (GameStateType)PlayerPrefs.GetInt("EditorSelectedGameStateTypeBeforeAuth", (int)gameStateType);
			}

			GameStateSwitcher.LoadGameStateAsync(gameStateType);			
		}
	}
}
