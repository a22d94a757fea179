using UnityEngine;

namespace TelnoFen.MagicCraft.GameStates
{
	/// <summary>
	/// Стейт, когда сервер запущен и играет
	/// </summary>
	public class UnityServerGameState : UnityServerBaseGameState
	{
		public UnityServerGameState()
			: base()
		{
		}
	}
}
