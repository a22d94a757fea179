/*
 * Every frame, including in the editor, sizes this object's UIWidget to target's widget bounds
 * plus padding and moves it relative to target; nothing happens while target is null.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
[ExecuteInEditMode]
public class ContentSizeFitter : MonoBehaviour
{
	public Transform target;
	UIWidget widget;
	public Rect padding;

	void Start ()
	{
		widget = this.GetComponent<UIWidget>();
	}

	void Update ()
	{
		if (target != null)
		{
			Bounds targetBounds = NGUIMath.CalculateRelativeWidgetBounds(target);
			// padding.max is the Rect's far corner, so Rect(5,3,6,3) adds 11 and 6: bounds of
			// 100.7 by 40 become 111 by 46 after truncation.
			widget.width = (int)targetBounds.size.x + (int)padding.max.x;
			widget.height = (int)targetBounds.size.y + (int)padding.max.y;

			Vector3 localpos = transform.localPosition;
			// With the same padding, x becomes target x minus 5 plus 11/2, which integer division
			// makes 5, so the offset nets to zero; y likewise nets to minus 3 plus 3.
			localpos.x = target.position.x - (int)padding.min.x + (int)padding.max.x / 2;
			localpos.y = target.position.y - (int)padding.min.y + (int)padding.max.y / 2;
			transform.localPosition = localpos;
		}
	}
}
