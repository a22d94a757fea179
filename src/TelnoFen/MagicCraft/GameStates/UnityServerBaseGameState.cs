using TelnoFen.MagicCraft.Network.Server;

namespace TelnoFen.MagicCraft.GameStates
{
	/// <summary>
	/// Базовый класс для игровых состояний сервера
	/// </summary>
	public abstract class UnityServerBaseGameState : GameState
	{
		/// <summary>
		/// Registered before the state itself, so its Init (which builds the network manager on
		/// DataStorage.unetPort, the port= argument) runs before the state's.
		/// </summary>
		ServerHighLevelNetworkConductor conductor_;

		protected UnityServerBaseGameState()
			: base()
		{
			conductor_ = new ServerHighLevelNetworkConductor();
			SingletonManager.Add(typeof(ServerHighLevelNetworkConductor), conductor_);
		}

		public override void Init()
		{
			conductor_.CreateServer();
		}

		public override void Dispose()
		{
			conductor_.StopServer();
		}
	}
}
