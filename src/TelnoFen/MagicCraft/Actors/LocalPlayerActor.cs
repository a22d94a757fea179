/*
 * A local player actor whose Build skips the rigid-body prefab and only creates an empty,
 * permanently registered GameObject; the spawn position is ignored.
 */
using UnityEngine;

namespace TelnoFen.MagicCraft.Actors
{
    public class LocalPlayerActor : ClientPlayerActor
    {
        public LocalPlayerActor(int id) : base(id) { }

        internal override void Build(Vector3 spawnPosition)
        {
            GameObject = new GameObject("LocalPlayerActor " + UserId);
            permanentUnityObjects_.Add(GameObject);
        }
    }
}
