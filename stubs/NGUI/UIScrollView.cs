// Stand-in for NGUI's UIScrollView: nothing is clipped or scrolled here, so resetting the scroll
// position has nothing to move.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public void ResetPosition()
	{
	}
}
