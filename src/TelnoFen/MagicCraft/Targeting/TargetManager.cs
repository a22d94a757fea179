/*
 * Tracks the local player's current target among remote players. Update drops a target that moved
 * out of range and tells actorsInteraction, refreshes the NGUI target display, and rebuilds the
 * target list when the set of remote players changes. SelectNextTargetByDistance cycles through
 * that list sorted by distance. GetTargetByRayCast and GetTargetByDistance pick a target by ray
 * hit or by nearest position. ValidateAttack needs the current target on screen and within melee
 * distance.
 */
using System.Collections.Generic;
using UnityEngine;
using TelnoFen.Infrastructure;
using TelnoFen.VoxelEngine;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.Content;

namespace TelnoFen.MagicCraft.Targeting
{
	/// <summary>
	/// Класс для проверки возможности атаковать.
	/// </summary>
	/// 
	public class TargetManager
	{
		PlayerManager playerManager_;
		/// <summary>
		/// This default and the next are overwritten in the constructor from ContentMap client
		/// settings.
		/// </summary>
		public float TargetingMinDistance = 1f;
		public float TargetingMaxDistance = 30f;
		CameraManager cameraManager_;
		NGUIManager nguiManager_;
		VoxelDebug voxelDebug_;
		List<Target> targets;
		public Target CurrentTarget;
		public ActorsInteraction actorsInteraction;
		/// <summary>
		/// Index into the sorted list; it persists between calls, so each call steps one place
		/// farther out.
		/// </summary>
		private int SelectedTargetId;

		public TargetManager(PlayerManager playerManager)
		{
			TargetingMinDistance = ContentMap.ClientSettings.targetDistanceMin;
			TargetingMaxDistance = ContentMap.ClientSettings.targetDistanceMax;
			playerManager_ = playerManager;
			SingletonManager.Get(out voxelDebug_);
			SingletonManager.Get(out cameraManager_);
			SingletonManager.Get(out nguiManager_);
			voxelDebug_.targetManager = this;

			targets = new List<Target>();
		}

		public LocalPlayerActor PlayerActor
		{
			get
			{
				return playerManager_ == null ? null : playerManager_.PlayerActor;
			}
		}

		public bool ValidateAttack()
		{
			if (IsTargetInCamera(cameraManager_.PlayerCamera, CurrentTarget))
			{
				// The distance is recalculated here rather than taken from an earlier calculation.
				CurrentTarget.CalculateDistance(PlayerActor.GameObject.transform);
				if (CurrentTarget.Distance < ContentMap.ClientSettings.interactionMeleeCombatDistance)
				{
					return true;
				}
			}
			return false;
		}

		public void SelectNextTargetByDistance()
		{
			if (targets.Count == 0)
			{
				return;
			}

			foreach (var target in targets)
			{
				target.CalculateDistance(PlayerActor.GameObject.transform);
			}
			// Sorting ascending by distance makes the index follow the current order. Example:
			// with 3 targets and index 2, it becomes 3 % 3 = 0, the nearest.
			targets.Sort(CompareOrder);

			SelectedTargetId++;
			SelectedTargetId %= targets.Count;

			Target CurrentCandidate = targets[SelectedTargetId];
			// When the next candidate is beyond max range, selection restarts at the nearest
			// target and skips those closer than the min distance.
			if (CurrentCandidate.Distance > TargetingMaxDistance)
			{
				SelectedTargetId = 0;
				CurrentCandidate = targets[SelectedTargetId];
				while (CurrentCandidate.Distance < TargetingMinDistance)
				{
					CurrentCandidate = targets[++SelectedTargetId];
				}
			}
			CurrentTarget = CurrentCandidate;
		}

		private int CompareOrder(Target A, Target B)
		{
			// A null target compares equal to anything.
			if (A != null && B != null)
			{
				if (A.Distance < B.Distance)
				{
					return -1;
				}
				else if (A.Distance > B.Distance)
				{
					return 1;
				}
			}
			return 0;
		}

		private bool CheckDistance()
		{
			if (CurrentTarget.TargetTransform == null)
			{
				return false;
			}
			else
			{
				var playerPosition = PlayerActor.GameObject.transform.position;
				var targetPosition = CurrentTarget.TargetTransform.position;
				return Vector3Utils.CheckIfWithinDistance(playerPosition, targetPosition, TargetingMaxDistance);
			}
		}

		public void Update()
		{
			// The range check runs only when both the player and the target's transform exist.
			if (PlayerActor != null && CurrentTarget != null && CurrentTarget.TargetTransform != null)
			{
				if (!CheckDistance())
				{
					if (actorsInteraction != null)
					{
						actorsInteraction.HandleTargetLost(PlayerActor, CurrentTarget.TargetActor);
					}
					CurrentTarget = null;
				}
			}

			if (CurrentTarget == null || CurrentTarget.TargetTransform == null)
			{
				nguiManager_.RemoveTarget();
			}
			else
			{
				// Only remote players are shown by nickname; other actor types leave the display
				// as it was.
				var remote = CurrentTarget.TargetActor as RemotePlayerActor;
				if (remote != null)
				{
					nguiManager_.SetTarget(remote.Nickname, remote.PersId);
				}
			}
			// The list is rebuilt when the count of remote players changes or one of its actors
			// is no longer among them.
			if (playerManager_.RemotePlayerActors.Count != targets.Count
				|| targets.Exists(t => !playerManager_.RemotePlayerActors.ContainsValue((RemotePlayerActor)t.TargetActor)))
			{
				// Rebuilding creates new Target objects, so CurrentTarget keeps its own separate
				// instance.
				targets.Clear();
				foreach (var playerActor in playerManager_.RemotePlayerActors)
				{
					targets.Add(new Target(playerActor.Value));
				}
			}
		}

		public bool IsTargetInCamera(Camera camera, Target target)
		{
			if (camera == null || target == null || target.TargetTransform == null)
			{
				return false;
			}
			var screenPoint = camera.WorldToScreenPoint(target.TargetTransform.position);
			// z > 0 means the point is in front of the camera; points exactly on a screen edge
			// count as outside.
			return screenPoint.z > 0 && screenPoint.x > 0 && screenPoint.x < Screen.width
				&& screenPoint.y > 0 && screenPoint.y < Screen.height;
		} 

		public Target GetTargetByRayCast(Ray ray)
		{
			RaycastHit hit;
			var target = default(Target);
			if (Physics.Raycast(ray, out hit, TargetingMaxDistance))
			{
				// A hit counts only if an ancestor PlayerHierarchy has an Actor.
				var hierarchy = hit.transform.GetComponentInParent<PlayerHierarchy>();
				if (hierarchy != null && hierarchy.Actor != null)
				{
					target = new Target(hierarchy.Actor);
				}
			}
			if (target != null)
			{
				target.CalculateDistance(PlayerActor.GameObject.transform);
			}
			return target;
		}

		public Target GetTargetByDistance(Vector3 point)
		{
			Vector3 position;
			// Squared distances avoid square roots; for example, min 1 and max 30 give bounds of 1
			// and 900.
			var minDistanceSqr = TargetingMinDistance * TargetingMinDistance;
			var maxDistanceSqr = TargetingMaxDistance * TargetingMaxDistance;
			float currentDistance;
			Target target = null;
			ActorBase currentTarget = null;
			var closestDistance = float.MaxValue;
			foreach (var actor in playerManager_.RemotePlayerActors)
			{
				position = actor.Value.GameObject.transform.position - point;
				currentDistance = position.sqrMagnitude;
				// Both bounds are inclusive; the nearest remote player inside them wins.
				if (minDistanceSqr <= currentDistance && currentDistance <= maxDistanceSqr)
				{
					if (closestDistance > currentDistance)
					{
						currentTarget = actor.Value;
						closestDistance = currentDistance;
					}
				}
			}
			if (currentTarget != null)
			{
				target = new Target(currentTarget);
			}
			// Null when no remote player is within range.
			return target;
		}
	}
}
