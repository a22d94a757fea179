// Stand-in for NGUI's UIInput: a text field; setting value runs onChange when the text changes,
// Submit runs onSubmit (what pressing Enter in the field does).
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string value_ = "";

	public string value
	{
		get { return value_; }
		set
		{
			value = value ?? "";
			if (value_ == value)
				return;
			value_ = value;
			Run(onChange);
		}
	}

	public bool isSelected { get; set; }

	public void Submit()
	{
		Run(onSubmit);
	}

	void Run(List<EventDelegate> list)
	{
		UIInput previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(list);
		}
		finally
		{
			current = previous;
		}
	}
}
