// Stand-in for NGUI's UIRect: the common base of widgets and panels, with an alpha and four
// anchors (target, relative fraction, absolute offset) that are kept but not laid out.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}

		public void Set(Transform target, float relative, int absolute)
		{
			this.target = target;
			this.relative = relative;
			this.absolute = absolute;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	/// <summary>The alpha multiplied by the alphas of the UIRects above this one.</summary>
	public float finalAlpha
	{
		get
		{
			float a = alpha;
			Transform t = transform.parent;
			while (t != null)
			{
				UIRect rect = t.GetComponent<UIRect>();
				if (rect != null)
					return a * rect.finalAlpha;
				t = t.parent;
			}
			return a;
		}
	}

	/// <summary>Anchors all four sides to t's edges with no offsets.</summary>
	public void SetAnchor(Transform t)
	{
		leftAnchor.Set(t, 0f, 0);
		rightAnchor.Set(t, 1f, 0);
		bottomAnchor.Set(t, 0f, 0);
		topAnchor.Set(t, 1f, 0);
	}

	/// <summary>Anchors all four sides to go's edges with the given pixel offsets.</summary>
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.Set(t, 0f, left);
		rightAnchor.Set(t, 1f, right);
		bottomAnchor.Set(t, 0f, bottom);
		topAnchor.Set(t, 1f, top);
	}

	public void SetAnchor(GameObject go,
		float left, int leftOffset, float bottom, int bottomOffset,
		float right, int rightOffset, float top, int topOffset)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.Set(t, left, leftOffset);
		rightAnchor.Set(t, right, rightOffset);
		bottomAnchor.Set(t, bottom, bottomOffset);
		topAnchor.Set(t, top, topOffset);
	}
}
