// Stand-in for NGUI's UIWidget: a rectangle of width x height around its pivot, with a depth and
// a colour whose alpha is the widget's alpha. Nothing is drawn; the values are kept.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] int width_ = 100;
	[SerializeField] int height_ = 100;
	[SerializeField] int depth_;
	[SerializeField] Color color_ = Color.white;
	[SerializeField] Pivot pivot_ = Pivot.Center;

	public int width
	{
		get { return width_; }
		set { width_ = Mathf.Max(value, 2); }
	}

	public int height
	{
		get { return height_; }
		set { height_ = Mathf.Max(value, 2); }
	}

	public int depth
	{
		get { return depth_; }
		set { depth_ = value; }
	}

	public Color color
	{
		get { return color_; }
		set { color_ = value; }
	}

	public override float alpha
	{
		get { return color_.a; }
		set { color_.a = value; }
	}

	public Pivot pivot
	{
		get { return pivot_; }
		set { pivot_ = value; }
	}

	/// <summary>Visible while enabled, active, and not faded out (own alpha times its parents').</summary>
	public bool isVisible
	{
		get { return enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f; }
	}

	/// <summary>The widget's corners in its own space: x from left to right, y from bottom to top.</summary>
	public Rect localRect
	{
		get
		{
			Vector2 offset = NGUIMath.GetPivotOffset(pivot_);
			return new Rect(-offset.x * width_, -offset.y * height_, width_, height_);
		}
	}

	public virtual void MakePixelPerfect()
	{
	}
}
