using UnityEngine;
using TelnoFen.MagicCraft.Actors;

namespace TelnoFen.MagicCraft.Targeting
{
	/// <summary>
	/// Класс, где храним ссылку на цель, дистанцию до неё, и другие полезные вещи.
	/// </summary>
	/// 
	public class Target
	{
		public ActorBase TargetActor;
		public Transform TargetTransform;
		public float Distance;

		/// <summary>
		/// actor must be non-null with a GameObject; its transform is cached here.
		/// </summary>
		public Target(ActorBase actor)
		{
			TargetActor = actor;
			TargetTransform = actor.GameObject.transform;
		}

		/// <summary>
		/// Distance is stale until this is called again with the current observer transform.
		/// </summary>
		public void CalculateDistance(Transform transform)
		{
			this.Distance = (this.TargetTransform.position - transform.position).magnitude;
		}
	}
}
