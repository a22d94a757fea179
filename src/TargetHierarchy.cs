/*
 * References to the target name label and the go-to-island button and its label.
 */
using UnityEngine;

public class TargetHierarchy : MonoBehaviour
{
    public UILabel nameLabel;
    public UIButton goToIslandButton;
    public UILabel goToIslandLabel;
}
