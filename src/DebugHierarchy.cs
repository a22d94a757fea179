/*
 * Holds the single label used by the debug display.
 */
using UnityEngine;

public class DebugHierarchy : MonoBehaviour
{
    public UILabel Text;
}
