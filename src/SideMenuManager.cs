/*
 * Puts titled buttons into the UI root's left-side grid and binds each one to both a click and a
 * keyboard hotkey. Init must run before AddLeftButton, because it resolves the managers and the
 * grid. After each added button and on every screen resize, the grid gains one more column when a
 * single column would be taller than the UI root's active height.
 */
using TelnoFen.Infrastructure;

using UnityEngine;

public class SideMenuManager : Singleton
{

	
	private PrefabsManager    prefabsManager_;
	private NGUIManager       NGUIManager_;
	private UIGrid LeftSideUIGrid;

	private InputManager inputManager_;
	
	
	private UnityEvent unityEvent_;
	
    public SideMenuManager()
	{ 
    }
	
	public override void Init()
	{
		SingletonManager.Get(out inputManager_);

		SingletonManager.Get(out prefabsManager_);
		SingletonManager.Get(out NGUIManager_);
		SingletonManager.Get(out unityEvent_);

		
		LeftSideUIGrid = NGUIManager_.UiRoot.LeftSideGrid;
		// Matches the sprite height set in AddLeftButton, so the height estimate in
		// ResizeLeftSideUIGrid fits the real buttons.
		LeftSideUIGrid.cellHeight = 50;


		unityEvent_.Subscribe(UnityEventType.ScreenResize, ResizeLeftSideUIGrid);
	}
	
    private void ResizeLeftSideUIGrid()
    {
        UIRoot uiRoot = NGUIManager_.UiRoot.GetComponent<UIRoot>();


        // Example: 12 buttons at 50 in one column give 600. If activeHeight is 500, maxPerLine
        // becomes 2. Each call adds at most one column.
        float leftSizeGrigHeight = LeftSideUIGrid.cellHeight * LeftSideUIGrid.gameObject.transform.childCount / LeftSideUIGrid.maxPerLine;

        if (leftSizeGrigHeight > uiRoot.activeHeight)
        {
            LeftSideUIGrid.maxPerLine++;
        }

        LeftSideUIGrid.Reposition();
    }


	internal void AddLeftButton(string title, KeyCode hotKey, EventDelegate.Callback action)
	{
		// On desktop, "Map" with KeyCode.M becomes "Map (M)". Mobile keeps the bare title.
		title = CompileConstants.MOBILE ? title : string.Format("{0} ({1})", title, hotKey.ToString());


		UIButton button = prefabsManager_.InstantiateNGUIInAndSetUIText<UIButton>(PrefabNamesNGUI.UIButton, NGUIManager_.UiRoot.LeftSideGrid.gameObject, title);

		EventDelegate.Set(button.onClick, action);

		button.GetComponent<UISprite>().height = (int)(50f);
		
		// The click handler and the hotkey share one callback, so both run the same action.
		inputManager_.AddHotkey(hotKey, action);

		ResizeLeftSideUIGrid();
	}
	
}
