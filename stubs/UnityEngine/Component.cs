// Stand-in for Unity's Component and Behaviour: a part of a GameObject, with the GameObject's
// lookups forwarded, and the enabled flag that sends OnEnable/OnDisable.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObject_;

		public GameObject gameObject { get { return gameObject_; } }
		public Transform transform { get { return gameObject_ == null ? null : gameObject_.transform_; } }

		internal override string GetName() { return gameObject_ == null ? base.GetName() : gameObject_.name; }
		internal override void SetName(string value) { if (gameObject_ == null) base.SetName(value); else gameObject_.name = value; }

		public T GetComponent<T>() { return gameObject_.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject_.GetComponentInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>() { return gameObject_.GetComponentsInChildren<T>(false); }
		public T GetComponentInParent<T>() { return gameObject_.GetComponentInParent<T>(); }

		internal override void DestroyNow()
		{
			if (destroyed_)
			{
				return;
			}
			if (this is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
				return;
			}
			Engine.DestroyComponent(this);
		}
	}

	public class Behaviour : Component
	{
		internal bool enabled_ = true;

		public bool enabled
		{
			get { return enabled_; }
			set
			{
				if (enabled_ == value)
				{
					return;
				}
				enabled_ = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return enabled_ && gameObject_ != null && gameObject_.activeInHierarchy; } }
	}
}
