// Stand-in for NGUI's UIPanel: a rectangle that groups widgets, with its own alpha and depth.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float alpha_ = 1f;
	[SerializeField] int depth_;

	public override float alpha
	{
		get { return alpha_; }
		set { alpha_ = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return depth_; }
		set { depth_ = value; }
	}
}
