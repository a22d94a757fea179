namespace TelnoFen.MagicCraft.GameStates
{
	/// <summary>
	/// Базовый класс для игровых состояний сервера
	/// </summary>
	public abstract class UnityServerBaseGameState : GameState
	{
		protected UnityServerBaseGameState()
			: base()
		{
		}
	}
}
