/*
 * Keeps the player actors of a session: a list of actors and a dictionary of remote actors keyed
 * by user id that it uses for building, skinning and target highlighting; it disposes both.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelnoFen.MagicCraft.Actors
{
    public class PlayerManagerBase : Singleton
    {

        public List<ClientPlayerActor> Actors { get; private set; }
        public Dictionary<int, RemotePlayerActor> RemotePlayerActors { get; private set; }

        public override void Init()
        {
            RemotePlayerActors = new Dictionary<int, RemotePlayerActor>();
            Actors = new List<ClientPlayerActor>();
        }

        /// <summary>
        /// Creates a ClientPlayerActor without calling Build, so no GameObject is created for it
        /// here.
        /// </summary>
        public ClientPlayerActor AddSkinActor(int userId)
        {
            ClientPlayerActor actor = new ClientPlayerActor(userId);
           
            Actors.Add(actor);
            return actor;
        }

        public RemotePlayerActor AddRemoteActor(int userId, string persId, Vector3 position, string nickname, int skinId)
        {
            var actor = new RemotePlayerActor(userId, persId, nickname);
            actor.Build(position);
            actor.SetSkin(skinId);

            // A repeated userId replaces the stored entry, and the actor it held is disposed.
            RemotePlayerActor old;
            if (RemotePlayerActors.TryGetValue(userId, out old))
            {
                old.Dispose();
            }
            RemotePlayerActors[userId] = actor;
            return actor;
        }

        public void UpdateTarget(int userId = -1)
        {
            foreach (var actor in RemotePlayerActors)
            {
                // Every remote actor is updated, so only the one keyed by userId ends up
                // highlighted; an id that is not in the dictionary clears all highlights.
                actor.Value.UpdateTarget(actor.Key == userId);
            }
        }

        public override void Dispose()
        {
            foreach (var actor in Actors)
            {
                actor.Dispose();
            }
            foreach (var actor in RemotePlayerActors.Values)
            {
                actor.Dispose();
            }
        }
    }
}
