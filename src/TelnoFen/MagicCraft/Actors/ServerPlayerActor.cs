/*
 * A server-side actor built from the base rigid-body prefab plus a unit cube child as its marker;
 * the cube's collider is destroyed, so the cube is visual only.
 */
using UnityEngine;
using TelnoFen.Infrastructure;

namespace TelnoFen.MagicCraft.Actors
{
    public class ServerPlayerActor : ActorBase
    {
        public ServerPlayerActor(int connectionId) : base(connectionId) { }

        internal override void Build(Vector3 spawnPosition)
        {
            base.Build(spawnPosition);

            var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.transform.SetParent(this.GameObject.transform, false);
            GameObject.Destroy(cube.GetComponent<Collider>());
            this.GameObject.name = "ServerPlayerActor " + UserId;
        }
    }
}
