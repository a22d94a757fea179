/*
 * References to the inventory button and its bind key label.
 */
using UnityEngine;

public class InventoryButtonHierarchy : MonoBehaviour
{
    public UIButton button;
    public UILabel bindKeyLabel;
}
