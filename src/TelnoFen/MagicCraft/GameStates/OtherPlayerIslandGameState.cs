/*
 * Prepares play on the island content entry indexed by TypeId.OtherPlayer. When data has loaded it
 * gets the shared managers, wraps that entry in an Island for a new ClientServerManager, and adds
 * work to the default queue in a fixed order: player sync, chunk request, player controller start,
 * initial chunk load, sandbox start, activation, then control sprite alpha. Dispose releases that
 * ClientServerManager, so OnDataLoaded must have run first.
 */
using UnityEngine;

using TelnoFen.Network.Client;
using TelnoFen.Infrastructure;
using TelnoFen.VoxelEngine;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.Content;

using DG.Tweening;

namespace TelnoFen.MagicCraft.GameStates
{
	public class OtherPlayerIslandGameState : GameState
	{
		private QueueManager queueManager_ = null;
		protected PlayerManager playerManager_ = null;
		private VoxelEnviroment voxelEnviroment_ = null;
		private ClientServerManager clientServerManager_;

		public override void OnDataLoaded()
		{
			SingletonManager.Get(out queueManager_);
			SingletonManager.Get(out playerManager_);
			SingletonManager.Get(out voxelEnviroment_);

			QueueObserver queueObserver = new QueueObserver();
			queueObserver.AddQueue(queueManager_.DefaultQueue);

			Preloader preloader = new Preloader(queueObserver);

			string mapUrl = ContentMap.Islands[(int)TypeId.OtherPlayer].GetFullClientMapPath();

			Log.Temp("OtherPlayerIslandGameState mapUrl '" + mapUrl + "' !");

			// Kept in a field because Dispose needs it. Its StartVoxelSandbox and Activate tasks
			// are queued after the initial chunk load.
			clientServerManager_ = new ClientServerManager(new Island(ContentMap.Islands[(int)TypeId.OtherPlayer]));
			queueManager_.AddTask(new SynchronisePlayerTask());
			queueManager_.AddTask(new RequestChunksFromServerTask(true));

			queueManager_.AddTask(playerManager_.StartPlayerController);
			queueManager_.AddTask(voxelEnviroment_.LoadInitialChunksTask);
			queueManager_.AddTask(clientServerManager_.StartVoxelSandbox);
			queueManager_.AddTask(clientServerManager_.Activate);
			
			NGUIManager nguiManager;
			SingletonManager.Get(out nguiManager);
			// Queued last, after every island and player task above.
			queueManager_.AddTask(nguiManager.SetControlSpriteAlpha);

			queueObserver.RemoveQueue(queueManager_.DefaultQueue);
			queueObserver.Start();
		}

		public override void Dispose()
		{
			clientServerManager_.Dispose();
		}
	}
}
