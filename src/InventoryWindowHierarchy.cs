/*
 * References to the inventory window's backpack button, craft button and toggles.
 */
using UnityEngine;

public class InventoryWindowHierarchy : MonoBehaviour
{
    public UIButton backpackButton;
    public UIButton craftButton;
    public UIToggle[] toggles;

}
