/*
 * Keeps remote player actors in line with server events. On a count change it adds newly listed
 * players, keeps those still present and removes the rest. Look and status events update hand
 * items and position, rotation and digging for players already known. Init must run before the
 * events arrive, because it fetches the server and player manager and subscribes the handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.Network.Server;
using TelnoFen.VoxelEngine;

namespace TelnoFen.MagicCraft.GameStates
{
	public abstract class ClientBaseGameState : GameState
	{
		protected Server server;
		protected PlayerManager playerManager_;

		/// <summary>
		/// A reused buffer, because removing from the actor dictionary while enumerating it would
		/// throw.
		/// </summary>
		List<ClientPlayerActor> actorsToRemove_; 

		Dictionary<int, RemotePlayerActor> RemoteActors
		{
			get
			{
				return playerManager_.RemotePlayerActors;
			}
		}

		public override void Init()
		{
			SingletonManager.Get(out server);
			SingletonManager.Get(out playerManager_);

			actorsToRemove_ = new List<ClientPlayerActor>();
            
			server.ActorStatusChanged += HandleActorStatusChanged;
			server.ActorsCountChanged += HandleActorsCountChanged;
			server.ActorLookChanged += HandleActorLookChanged;
		}

		public override void Dispose()
		{
			server.ActorStatusChanged -= HandleActorStatusChanged;
			server.ActorsCountChanged -= HandleActorsCountChanged;
			server.ActorLookChanged -= HandleActorLookChanged;
		}

		/// <summary>
		/// Works as mark and sweep: every actor is marked offline, each listed player is marked
		/// online or added, and offline actors are removed. Example: local actors 5 and 7, event
		/// lists 7, 9 and the own id. Actor 9 is added, 7 stays and 5 is removed.
		/// </summary>
		void HandleActorsCountChanged(object sender, ActorsCountEventArgs e)
		{
			foreach(var actor in RemoteActors.Values)
			{
				actor.online = false;
			}

			//add
			foreach(var actorData in e.actors)
			{
				var userId = actorData.userId;
				// The local player's own id is never turned into a remote actor.
				if(userId == server.playerId_)
				{
					continue;
				}

				if(!RemoteActors.ContainsKey(userId))
				{
					var rpActor = playerManager_.AddRemoteActor(userId, actorData.persId, actorData.spawnPosition, actorData.nickname, actorData.skinId);
					rpActor.UpdateHandItem(actorData.handArtikul);
					rpActor.online = true;
				}
				else
				{
					RemoteActors[userId].online = true;
				}
			}

			//remove
			foreach(var actor in RemoteActors.Values)
			{
				if(!actor.online)
				{
					actorsToRemove_.Add(actor);
				}
			}

			foreach(var actor in actorsToRemove_)
			{
				playerManager_.RemoveRemoteActor(actor.UserId);
			}
			actorsToRemove_.Clear();
		}
		
		void HandleActorLookChanged(object sender, ActorLookEventArgs e)
		{
			RemotePlayerActor actor;
			// Events for users without a remote actor are ignored.
			if(RemoteActors.TryGetValue(e.userId, out actor))
			{
				actor.UpdateHandItem(e.handArtikul);
			}
		}

		void HandleActorStatusChanged(object sender, ActorStatusEventArgs e)
		{
			RemotePlayerActor remotePlayerActor;
			if(RemoteActors.TryGetValue(e.userId, out remotePlayerActor))
			{
                remotePlayerActor.UpdateStatus(e.position,
                    Quaternion.Euler(e.rotation), e.isDigging);
			}
		}
	}
}
