// Stand-ins for small NGUI components: UIEventTrigger (runs its onClick delegates on the OnClick
// message), EnvelopContent (only named as a field type), and the HUD Text add-on's UIFollowTarget
// (keeps what it follows and goes away with it).
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	public static UIEventTrigger current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		if (!enabled)
			return;
		UIEventTrigger previous = current;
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

public class EnvelopContent : MonoBehaviour
{
}

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera gameCamera;
	public Camera uiCamera;

	void Update()
	{
		// The followed object is gone: the widget that follows it goes too.
		if (target == null)
			Destroy(gameObject);
	}
}
