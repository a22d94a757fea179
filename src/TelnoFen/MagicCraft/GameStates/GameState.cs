/*
 * Base singleton game state holding only the GameStateType it represents.
 */
namespace TelnoFen.MagicCraft.GameStates
{
	public class GameState : Singleton
	{
		public GameStateType type; 

	}	
}
