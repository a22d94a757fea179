/*
 * Holds references to the UI root's edge and corner containers, the left side grid, the top centre
 * label, the UI camera and two controller sprites, so other scripts can place widgets into them.
 */
using UnityEngine;

public class UIRootHierarchy : MonoBehaviour
{
    //Working with left side containers(child alignment, swapping positions)
    public UIGrid LeftSideGrid;

    // Place for small windows(notification?)
    public UIWidget BottomCenterContainer;

    // For player panel
    public UIWidget PlayerPanelContainer;

    // For button which opens inventory
    public UIWidget InventoryButtonContainer;

    // For small windows on the left side
    public UIWidget BottomLeftContainer;

    // For secondary features such as debug
    public UIWidget BottomRightContainer;

    // For name tags and other state features
    public UIWidget TopLeftContainer;

    // For secondary features
    public UIWidget TopRightContainer;

    // Place for small windows
    public UIWidget TopCenterContainer;

    //For fog of war fast travel
    public UILabel TopCenterLabel;

    public Camera UICamera;

    //For texture PoC
    public UISprite LeftController;
    public UISprite RightController;
}
