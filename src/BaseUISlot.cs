/*
 * The parts every slot widget shows: the count label, the empty-slot sprite and the item icon.
 */
using UnityEngine;

public class BaseUISlot : MonoBehaviour
{
    public UILabel label;
    public UISprite emptySprite;
    public UISprite icon;
}
