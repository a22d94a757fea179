// Stand-in for NGUI's NGUIMath: pivot offsets and the bounds of the widgets under a transform,
// expressed in that transform's local space.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>Where the pivot sits in the widget: (0,0) bottom left, (1,1) top right.</summary>
	public static Vector2 GetPivotOffset(UIWidget.Pivot pivot)
	{
		float x, y;
		switch (pivot)
		{
			case UIWidget.Pivot.TopLeft: case UIWidget.Pivot.Left: case UIWidget.Pivot.BottomLeft: x = 0f; break;
			case UIWidget.Pivot.TopRight: case UIWidget.Pivot.Right: case UIWidget.Pivot.BottomRight: x = 1f; break;
			default: x = 0.5f; break;
		}
		switch (pivot)
		{
			case UIWidget.Pivot.BottomLeft: case UIWidget.Pivot.Bottom: case UIWidget.Pivot.BottomRight: y = 0f; break;
			case UIWidget.Pivot.TopLeft: case UIWidget.Pivot.Top: case UIWidget.Pivot.TopRight: y = 1f; break;
			default: y = 0.5f; break;
		}
		return new Vector2(x, y);
	}

	/// <summary>
	/// The box around every active, enabled widget at or under relativeTo, in relativeTo's local
	/// space; an empty box at the origin when there is none.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo)
	{
		Vector3 min, max;
		CalculateRelativeWidgetMinMax(relativeTo, out min, out max);
		return new Bounds((min + max) * 0.5f, max - min);
	}

	/// <summary>The corners of CalculateRelativeWidgetBounds' box (both zero when there is no widget).</summary>
	internal static void CalculateRelativeWidgetMinMax(Transform relativeTo, out Vector3 min, out Vector3 max)
	{
		bool any = false;
		min = max = Vector3.zero;
		foreach (UIWidget widget in relativeTo.GetComponentsInChildren<UIWidget>())
		{
			if (!widget.enabled)
				continue;
			Rect r = widget.localRect;
			for (int i = 0; i < 4; i++)
			{
				Vector3 p = new Vector3((i & 1) == 0 ? r.x : r.x + r.width, (i & 2) == 0 ? r.y : r.y + r.height, 0f);
				p = ToAncestorSpace(widget.transform, relativeTo, p);
				if (!any)
				{
					min = max = p;
					any = true;
				}
				else
				{
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
			}
		}
	}

	/// <summary>Carries a point of t's local space up to ancestor's local space.</summary>
	static Vector3 ToAncestorSpace(Transform t, Transform ancestor, Vector3 p)
	{
		while (t != null && t != ancestor)
		{
			p = t.localRotation * Vector3.Scale(p, t.localScale) + t.localPosition;
			t = t.parent;
		}
		return p;
	}
}
