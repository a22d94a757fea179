using UnityEngine;

namespace TelnoFen.MagicCraft.GameStates
{
	/// <summary>
	/// Состояние, когда сервера НЕ существует
	/// </summary>
	public class UnityServerIdleGameState : GameState
	{
		public UnityServerIdleGameState()
			: base()
		{
		}
	}
}
