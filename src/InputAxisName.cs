/*
 * Names of axes in Unity's Input Manager, for lookups such as Input.GetAxis.
 */
using UnityEngine;

public class InputAxisName
{ 
	public const string HORIZONTAL = "Horizontal";
	public const string VERTICAL = "Vertical";
	public const string JUMP = "Jump";
	public const string MOUSE_X = "Mouse X";
	public const string MOUSE_Y = "Mouse Y";
}
