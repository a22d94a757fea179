/*
 * Base for player actors. It holds the user id and the shared PrefabsManager and
 * PermanentUnityObjects, and loads the actor prefabs on construction. By default, Build creates a
 * RigidBodyActor instance at the spawn position whose PlayerHierarchy points back to the actor.
 * The base UpdateStatus snaps the transform directly.
 */
using System;
using UnityEngine;

namespace TelnoFen.MagicCraft.Actors
{
    public class ActorBase : IDisposable
    {
        private PlayerHierarchy hierarchy;
        protected TelnoFen.Infrastructure.PrefabsManager prefabsManager;
        protected TelnoFen.Infrastructure.PermanentUnityObjects permanentUnityObjects_;

        public ActorBase(int userId)
        {
            UserId = userId;
            SingletonManager.Get(out permanentUnityObjects_);
            SingletonManager.Get(out prefabsManager);
            prefabsManager.Load(PrefabHolders.ActorsPrefabsHolder);
        }

        public GameObject GameObject { get; protected set; }
        public int UserId { get; private set; }
        public bool IsDigging { get; set; }

        public virtual void Dispose()
        {
            UnityEngine.Object.Destroy(GameObject);
        }

        internal virtual void Build(Vector3 spawnPosition)
        {
            var playerPrefab = prefabsManager.Instantiate<Transform>(PrefabNames.RigidBodyActor);
            playerPrefab.position = spawnPosition;
            GameObject = playerPrefab.gameObject;
            permanentUnityObjects_.Add(GameObject);

            hierarchy = GameObject.GetComponent<PlayerHierarchy>();
            // Links the scene object back to this actor, so the prefab must carry a
            // PlayerHierarchy.
            hierarchy.Actor = this;
        }

        internal virtual void UpdateStatus(Vector3 position, Quaternion rotation, bool isDigging = false)
        {
            GameObject.transform.position = position;
            GameObject.transform.rotation = rotation;
        }
    }
}
