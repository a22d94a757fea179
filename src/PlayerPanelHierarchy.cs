/*
 * References to the player panel widget, its table, description label and fade tween.
 */
using UnityEngine;

public class PlayerPanelHierarchy : MonoBehaviour
{
    public UIWidget PlayerPanel;
    public UITable Table;

    public UILabel DescriptionLabel;
    public TweenAlpha DescriptionTween;
}
