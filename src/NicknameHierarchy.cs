/*
 * References to the nickname label and the component that makes it follow its target.
 */
using UnityEngine;

public class NicknameHierarchy : MonoBehaviour
{
    public UIFollowTarget followTarget;
    public UILabel label;
}
