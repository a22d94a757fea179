// Stand-in for NGUI's UIRoot (flexible scaling): the UI's virtual height follows the screen height
// within the minimum and maximum heights.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	public int activeHeight
	{
		get { return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight); }
	}
}
