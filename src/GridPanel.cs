/*
 * Builds a vertical NGUI grid under a parent, optionally inside its own panel, anchored at the
 * parent's centre or near its bottom edge. The constructor creates the holder and grid objects.
 * AddButton adds one wide button prefab per call as a grid child, and Clear destroys those
 * children.
 */
using UnityEngine;
using TelnoFen.Infrastructure;

//Panel with grid with size of one widget by default
public class GridPanel
{
    private UIGrid grid_;

    private PrefabsManager prefabsManager_;

    /// <summary>
    /// Depth given to each button widget. The button's label is set one higher so the text draws
    /// over the button.
    /// </summary>
    private const int Depth = 5;
    public GameObject gameObject;
    public GridPanel(Transform parent, bool addPanel, bool center, int width = 220, int height = 50)
    {
        GameObject gridPanelGo = new GameObject("gridPanel");
        gridPanelGo.transform.SetParent(parent, false);
        gridPanelGo.layer = (int)UnityLayers.UI;

        if (addPanel)
        {
            UIPanel gridPanel = gridPanelGo.AddComponent<UIPanel>();
            // The panel depth decides how this panel sorts against other NGUI panels, and higher
            // depths draw on top.
            gridPanel.depth = 10;
        }

        gameObject = new GameObject("grid");
        gameObject.transform.SetParent(gridPanelGo.transform, false);
        gameObject.layer = (int)UnityLayers.UI;

        grid_ = gameObject.AddComponent<UIGrid>();
        grid_.cellWidth = width;
        grid_.cellHeight = height;
        // Buttons stack vertically one cellHeight apart, which is 50 units with the default
        // height.
        grid_.arrangement = UIGrid.Arrangement.Vertical;

        UIWidget widget = gameObject.AddComponent<UIWidget>();
        widget.width = width;
        widget.height = height;
        // A centred grid pins every anchor side to the parent's centre. Otherwise the widget is
        // pinned to the parent's bottom centre, with the top edge 80 plus height above it, which
        // is 130 with the default height of 50.
        if (center)
        {
            grid_.pivot = UIWidget.Pivot.Center;
            widget.SetAnchor(parent.gameObject, NGUIAnchors.HorizontalCenter, 0, NGUIAnchors.HorizontalCenter, 0, NGUIAnchors.VerticalCenter, 0, NGUIAnchors.VerticalCenter, 0);
        }
        else
        {
            grid_.pivot = UIWidget.Pivot.Bottom;
            widget.SetAnchor(parent.gameObject, NGUIAnchors.HorizontalCenter, 0, NGUIAnchors.VerticalBottom, 0, NGUIAnchors.HorizontalCenter, 0, NGUIAnchors.VerticalBottom, 80 + height);
        }
    }

    /// <summary>
    /// The prefab manager is fetched again on every call. A null width falls back to the grid's
    /// cell width, 220 by default.
    /// </summary>
    public void AddButton(string title, EventDelegate.Callback callback, int? width = null)
    {
        SingletonManager.Get<PrefabsManager>(out prefabsManager_);
        if (width == null)
        {
            width = (int)grid_.cellWidth;
        }
        UIButton button = prefabsManager_.InstantiateNGUIInAndSetUIText<UIButton>(PrefabNamesNGUI.UIWideButtonYellow, gameObject,
            title);
        button.GetComponent<UIWidget>().width = width.Value;
        // EventDelegate.Set replaces any existing onClick handlers with this single callback.
        EventDelegate.Set(button.onClick, callback);
        button.GetComponent<UIWidget>().depth = Depth;
        button.GetComponentInChildren<UILabel>().GetComponent<UIWidget>().depth = Depth + 1;
    }

    public void Clear()
    {
        while (gameObject.transform.childCount > 0)
        {
            // Destroy waits for the end of the frame, so each child leaves the grid first for the
            // count to drop.
            Transform child = gameObject.transform.GetChild(0);
            child.SetParent(null);
            Object.Destroy(child.gameObject);
        }
    }
}
