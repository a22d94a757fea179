// Stand-in for Unity's Transform: local position/rotation/scale, a parent and ordered children, and
// world values derived from them (world = parent's TransformPoint of the local values). Setting a
// world value converts it back into the parent's space, so world and local stay consistent.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Vector3 localPosition_;
		internal Quaternion localRotation_ = Quaternion.identity;
		internal Vector3 localScale_ = Vector3.one;
		internal Transform parent_;
		internal readonly List<Transform> children_ = new List<Transform>();

		internal Transform() { }

		public bool hasChanged { get; set; }

		public Vector3 localPosition
		{
			get { return localPosition_; }
			set { localPosition_ = value; hasChanged = true; }
		}

		public Quaternion localRotation
		{
			get { return localRotation_; }
			set { localRotation_ = value.normalized; hasChanged = true; }
		}

		public Vector3 localScale
		{
			get { return localScale_; }
			set { localScale_ = value; hasChanged = true; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation_.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return parent_ == null ? localPosition_ : parent_.TransformPoint(localPosition_); }
			set { localPosition = parent_ == null ? value : parent_.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parent_ == null ? localRotation_ : parent_.rotation * localRotation_; }
			set { localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return parent_ == null ? localScale_ : Vector3.Scale(parent_.lossyScale, localScale_); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Transform parent
		{
			get { return parent_; }
			set { SetParent(value, true); }
		}

		public int childCount { get { return children_.Count; } }

		public Transform GetChild(int index) { return children_[index]; }

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.parent_)
			{
				if (t == parent)
				{
					return true;
				}
			}
			return false;
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p != null && p.destroyed_)
			{
				p = null;
			}
			if (p == parent_)
			{
				return;
			}
			if (p != null && p.IsChildOf(this))
			{
				Debug.LogError("Cannot make " + name + " a child of its own descendant " + p.name);
				return;
			}
			Vector3 wp = position;
			Quaternion wr = rotation;
			Vector3 ws = lossyScale;
			bool wasActive = gameObject_.activeInHierarchy;
			AttachTo(p);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			if (gameObject_.isAsset_ && p != null && !p.gameObject_.isAsset_)
			{
				Engine.EnterScene(gameObject_);
			}
			else if (wasActive != gameObject_.activeInHierarchy)
			{
				if (wasActive)
				{
					Engine.Deactivate(gameObject_);
				}
				else
				{
					Engine.Activate(gameObject_);
				}
			}
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		/// Moves this transform under p (null: a scene root) without touching its local values.
		internal void AttachTo(Transform p, bool addRoot = true)
		{
			if (parent_ != null)
			{
				parent_.children_.Remove(this);
			}
			else
			{
				Engine.RemoveRoot(gameObject_);
			}
			parent_ = p;
			if (p != null)
			{
				p.children_.Add(this);
			}
			else if (addRoot && !gameObject_.isAsset_)
			{
				Engine.AddRoot(gameObject_);
			}
			hasChanged = true;
		}

		List<Transform> Siblings()
		{
			return parent_ != null ? parent_.children_ : null;
		}

		public void SetSiblingIndex(int index)
		{
			List<Transform> s = Siblings();
			if (s == null)
			{
				Engine.SetRootIndex(gameObject_, index);
				return;
			}
			s.Remove(this);
			s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
		}

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPosition_ + localRotation_ * Vector3.Scale(localScale_, p);
			return parent_ == null ? v : parent_.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = parent_ == null ? p : parent_.InverseTransformPoint(p);
			v = Quaternion.Inverse(localRotation_) * (v - localPosition_);
			return new Vector3(Div(v.x, localScale_.x), Div(v.y, localScale_.y), Div(v.z, localScale_.z));
		}

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
			{
				localRotation = localRotation_ * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }

		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self)
			{
				localRotation = localRotation_ * Quaternion.AngleAxis(angle, axis);
			}
			else
			{
				rotation = Quaternion.AngleAxis(angle, axis) * rotation;
			}
		}
	}

	/// Stand-in for uGUI's RectTransform: a Transform with the anchor fields stored.
	public sealed class RectTransform : Transform
	{
		internal RectTransform() { }

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		/// <summary>
		/// offsetMin and offsetMax are stored apart from sizeDelta and the anchors, while in Unity
		/// each is derived from the others.
		/// </summary>
		public Vector2 offsetMin { get; set; }
		public Vector2 offsetMax { get; set; }

		/// <summary>
		/// The local x and y are used as they are, ignoring the anchors and pivot that Unity
		/// measures anchoredPosition from.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition_.x, localPosition_.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition_.z); }
		}
	}
}
