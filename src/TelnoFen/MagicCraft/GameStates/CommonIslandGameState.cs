/*
 * Sets up the shared island once game data is loaded. It builds the island and its client-server
 * manager, then queues the steps in order: connect and wait for sync, load the initial chunks,
 * start the voxel sandbox and activate it. It then sets syncStarted_ and applies the control
 * sprite alpha. A Preloader observes the queue. The player controller starts on the first
 * PlayerDataSynced, and a timeout disconnect switches back to the Enter state.
 */
using System;
using UnityEngine;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Network.Server;
using TelnoFen.Network.Client;
using TelnoFen.VoxelEngine;
using MagicCraft.CommonIsland.Tasks;

namespace TelnoFen.MagicCraft.GameStates
{
	public class CommonIslandGameState : ClientBaseGameState
	{
		QueueManager queueManager_;
		VoxelManager voxelManager_;
		VoxelEnviroment voxelEnviroment_;

		bool syncStarted_;
		ClientServerManager clientServerManager_;

		public override void OnDataLoaded()
		{
			SingletonManager.Get(out queueManager_);
			SingletonManager.Get(out voxelEnviroment_);
			SingletonManager.Get(out voxelManager_);

			QueueObserver observer = new QueueObserver();

			observer.AddQueue(queueManager_.DefaultQueue);
			new Preloader(observer);

			// The island content is looked up by DataStorage.islandId.
			var island = new Island(ContentMap.CommonIslands[DataStorage.islandId]);
			clientServerManager_ = new ClientServerManager(island);
			clientServerManager_.voxelSandbox.VoxelInteraction.restrictSpawn = true;

			base.OnDataLoaded();

			server.VoxelStatusChanged += HandleVoxelStatusChanged;
			server.DisonnectedByTimeout += HandleDisonnectedByTimeout;
			clientServerManager_.PlayerDataSynced += OnPlayerDataSynced;

			queueManager_.AddTask(new ConnectToPVPTask());
			queueManager_.AddTask(voxelEnviroment_.LoadInitialChunksTask);
			queueManager_.AddTask(clientServerManager_.StartVoxelSandbox);
			queueManager_.AddTask(clientServerManager_.Activate);
			// The flag is set only after all earlier tasks in the queue have run, which marks
			// where live voxel updates begin.
			queueManager_.AddTask(() => syncStarted_ = true);
			NGUIManager manager;
			SingletonManager.Get(out manager);
			queueManager_.AddTask(manager.SetControlSpriteAlpha);
			observer.RemoveQueue(queueManager_.DefaultQueue);
			observer.Start();
		}

		private void OnPlayerDataSynced(object sender, EventArgs e)
		{
			// Unsubscribing makes the player controller start only once.
			clientServerManager_.PlayerDataSynced -= OnPlayerDataSynced;
			playerManager_.StartPlayerController();
		}

		void HandleDisonnectedByTimeout(object sender, EventArgs e)
		{
			GameStateSwitcher.LoadGameStateAsync(GameStateType.Enter);
		}

		void HandleVoxelStatusChanged(object sender, VoxelStatusEventArgs e)
		{
			// Voxel changes that arrive before the flag is set are written with hasChanged false;
			// later ones are written with true.
			bool hasChanged = syncStarted_ == true;

			voxelManager_.map[e.chunkIndex3D].SetVoxel(e.voxelIndex3D,
				e.value, true, hasChanged, e.rot);
		}

		public override void Dispose()
		{
			base.Dispose();
			server.VoxelStatusChanged -= HandleVoxelStatusChanged;
			server.DisonnectedByTimeout -= HandleDisonnectedByTimeout;
			clientServerManager_.Dispose();
		}
	}
}
