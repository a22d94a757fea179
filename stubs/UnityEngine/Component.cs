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

		public string tag
		{
			get { return gameObject_.tag; }
			set { gameObject_.tag = value; }
		}

		internal override string GetName() { return gameObject_ == null ? base.GetName() : gameObject_.name; }
		internal override void SetName(string value) { if (gameObject_ == null) base.SetName(value); else gameObject_.name = value; }

		public bool CompareTag(string tag) { return gameObject_.CompareTag(tag); }

		public T GetComponent<T>() { return gameObject_.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject_.GetComponent(type); }
		public Component GetComponent(string type) { return gameObject_.GetComponent(type); }
		public bool TryGetComponent<T>(out T component) { return gameObject_.TryGetComponent(out component); }
		public T[] GetComponents<T>() { return gameObject_.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return gameObject_.GetComponents(type); }
		public T GetComponentInChildren<T>() { return gameObject_.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return gameObject_.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return gameObject_.GetComponentInChildren(type, false); }
		public T[] GetComponentsInChildren<T>() { return gameObject_.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject_.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { gameObject_.GetComponentsInChildren(includeInactive, result); }
		public T GetComponentInParent<T>() { return gameObject_.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>() { return gameObject_.GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return gameObject_.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { gameObject_.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject_.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject_.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject_.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { gameObject_.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { gameObject_.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { gameObject_.BroadcastMessage(methodName, parameter, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject_.SendMessageUpwards(methodName, value, options); }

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
