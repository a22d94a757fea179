// Stand-in for NGUI's UIButton: on the OnClick message (sent by NGUI's camera, here by the player
// stand-in or a test) it runs its onClick delegates while it is enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] bool isEnabled_ = true;

	public bool isEnabled
	{
		get { return enabled && isEnabled_; }
		set { isEnabled_ = value; }
	}

	protected virtual void OnClick()
	{
		if (!isEnabled)
			return;
		UIButton previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = previous;
		}
	}
}
