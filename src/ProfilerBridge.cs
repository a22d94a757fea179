/*
 * Runs two optional callbacks each frame, UpdateAction and then UpdateCompleteAction. Awake stores
 * the latest instance in the static field.
 */
using UnityEngine;

public class ProfilerBridge : MonoBehaviour
{
	public static ProfilerBridge intance;
	public System.Action UpdateAction;
	public System.Action UpdateCompleteAction;

	void Awake()
	{
		intance = this;
	}
	// Update is called once per frame
	void Update()
	{
		if (UpdateAction != null) UpdateAction();
		if (UpdateCompleteAction != null) UpdateCompleteAction();
	}
}
