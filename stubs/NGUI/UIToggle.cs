// Stand-in for NGUI's UIToggle: a checkbox whose value setter runs the onChange delegates when the
// value changes; the OnClick message flips it.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool value_;

	public bool value
	{
		get { return value_; }
		set
		{
			if (value_ == value)
				return;
			value_ = value;
			UIToggle previous = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = previous;
			}
		}
	}

	void OnClick()
	{
		if (enabled)
			value = !value;
	}
}
