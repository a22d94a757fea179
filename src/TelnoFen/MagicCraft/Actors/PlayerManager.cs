/*
 * Sets up the local player. Init builds a LocalPlayerActor with id -1 and, only in the
 * CommonIsland state, a TargetManager. OnDataLoaded creates the PlayerController, whose
 * constructor reads the loaded content settings. StartPlayerController then attaches it to the
 * local actor's object, so it must be called after OnDataLoaded.
 */
using UnityEngine;
using TelnoFen.MagicCraft.GameStates;
using TelnoFen.MagicCraft.Targeting;

namespace TelnoFen.MagicCraft.Actors
{
    public class PlayerManager : PlayerManagerBase
    {
        public PlayerController PlayerController { get; private set; }
        public LocalPlayerActor PlayerActor { get; private set; }
        public TargetManager TargetManager { get; private set; }

        public override void Init()
        {
            base.Init();
            this.PlayerActor = new LocalPlayerActor(-1);
            this.PlayerActor.Build(Vector3.zero);

            if (SingletonManager.Get< GameState>().type== GameStateType.CommonIsland) {
                TargetManager = new TargetManager(this);

            }

            // Adding the local actor to Actors lets the base Dispose release it.
            Actors.Add(PlayerActor);
        }

        public override void OnThreadStop()
        {
            if (this.PlayerController != null)
            {
                // Stopping casts a vote to disable the controller, with this manager as the
                // applicant.
                this.PlayerController.SetEnabledPlease(this, false);
            }
        }

        public override void OnDataLoaded()
        {
            this.PlayerController = new PlayerController();

            this.PlayerController.targetManager = TargetManager;
        }

        public void StartPlayerController()
        {
            this.PlayerController.SetPlayerGameObject(PlayerActor.GameObject);
        }


        internal void RemoveRemoteActor(int id)
        {
            // An id that was never added makes the dictionary indexer throw KeyNotFoundException.
            var actor = RemotePlayerActors[id];
            RemotePlayerActors.Remove(id);
            actor.Dispose();
        }
    }
}
