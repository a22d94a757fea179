/*
 * Loads the player's own island once data is loaded. It queues, in order, player sync, chunk
 * download, player controller start, initial chunk load, voxel sandbox start and activation, a
 * rate-me window check and a UI sprite update. A QueueObserver handed to a Preloader tracks the
 * default queue; it is removed from the queue after the tasks are added and then started. Dispose
 * releases the ClientServerManager built for the island at index 1 of ContentMap.Islands.
 */
using TelnoFen.Infrastructure;
using TelnoFen.Network.Client;
using TelnoFen.Utils;
using TelnoFen.VoxelEngine;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Actors;

namespace TelnoFen.MagicCraft.GameStates
    {
    public class PrivateIslandGameState : GameState
        {
        QueueManager queueManager_;

        protected PlayerManager playerManager_;

        VoxelEnviroment voxelEnviroment_;
        
        ClientServerManager clientServerManager_;

        public PrivateIslandGameState()
            {
            }

        public override void OnDataLoaded()
            {
            SingletonManager.Get(out queueManager_);

            SingletonManager.Get(out playerManager_);
            SingletonManager.Get(out voxelEnviroment_);

            QueueObserver observer = new QueueObserver();
            observer.AddQueue(queueManager_.DefaultQueue);
            new Preloader(observer);

            // mapUrl is only used for the log line below.
            string mapUrl = ContentMap.Islands[1].GetFullClientMapPath();

            Log.Temp("PrivateIslandGameState mapUrl '" + mapUrl + "' !");

            clientServerManager_ = new ClientServerManager(new Island(ContentMap.Islands[1]));

            queueManager_.AddTask(new SynchronisePlayerTask());

            queueManager_.AddTask(new RequestChunksFromServerTask());
            queueManager_.AddTask(playerManager_.StartPlayerController);

            queueManager_.AddTask(voxelEnviroment_.LoadInitialChunksTask);

            queueManager_.AddTask(clientServerManager_.StartVoxelSandbox);
            queueManager_.AddTask(clientServerManager_.Activate);
            queueManager_.AddTask(clientServerManager_.voxelSandbox.TryShowRateMeWindow);

            NGUIManager NguiManager;
            SingletonManager.Get(out NguiManager);
            queueManager_.AddTask(NguiManager.SetControlSpriteAlpha);

            observer.RemoveQueue(queueManager_.DefaultQueue);
            observer.Start();
            }

        public override void Dispose()
            {
            // clientServerManager_ is set only in OnDataLoaded, so Dispose before that point would
            // find it null.
            clientServerManager_.Dispose();
            }
        }
    }
