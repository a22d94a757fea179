/*
 * Builds the in-game windows, hotkeys and side-menu buttons for the current GameState type. The
 * constructor gets shared managers, reads the state type once, and creates only the windows that
 * fit it. The HUD always exists. Inventory, storage and recipe library exist everywhere except
 * OtherPlayerIsland. The PvP island selector needs a registered PVPInstancesManager, and the craft
 * window needs PrivateIsland. The crosshair follows cursor visibility and enables or disables the
 * player controller along with it. Clear undoes the subscriptions under the same conditions the
 * constructor used.
 */
using UnityEngine;

using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.GameStates;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.VoxelEngine;

namespace TelnoFen.MagicCraft.GameStates
{
	public class PlayerWindowsManager : GameWindow
	{
		private PrefabsManager prefabsManager_;
		private BuildingsManager buildingsManager_ = null;
		private CursorManager cursorManager_;
		private SlotManager slotManager_;
		private PVPInstancesManager pvpInstancesManager_;

		/// <summary>
		/// Both flags are fixed in the constructor. They decide which window fields are non-null,
		/// and Clear reads them again to know which windows to release.
		/// </summary>
		private bool isPrivateIsland_;
		private bool isOtherPlayerIsland_;

		private UIButton backPackToggleButton_;
		private UIButton storageToggleButton_;
		private UIButton craftToggleButton_;

		private InventoryWindow inventoryWindow_;
		private StorageWindow storageWindow_;
		private RecipeLibraryWindow recipeLibraryWindow_;
		private CraftWindow craftWindow_;
		private HUDWindow hudWindow_;
		private SelectIslandWindow selectIslandWindow_;

		private WindowsManager windowsManager_;
		private SideMenuManager sideMenuManager_;
		private NGUIManager nguiManager_;

		private UnityEngine.Transform crossHair_;

		private PlayerManager playerManager_;
		private InputManager inputManager_;

		private RateMeWindow rateMeWindow_;

		/// <summary>
		/// Get is used for managers this class always calls. TryGet is used for the three that may
		/// be absent, and pvpInstancesManager_ and playerManager_ are null-checked before use.
		/// </summary>
		public PlayerWindowsManager() : base(true, true)
		{
			SingletonManager.Get(out prefabsManager_);
			SingletonManager.Get(out sideMenuManager_);
			SingletonManager.Get(out buildingsManager_);
			SingletonManager.Get(out cursorManager_);
			SingletonManager.Get(out slotManager_);
			SingletonManager.Get(out windowsManager_);
			SingletonManager.Get(out nguiManager_);
			SingletonManager.TryGet(out pvpInstancesManager_);
			SingletonManager.TryGet(out playerManager_);
			SingletonManager.TryGet(out inputManager_);

			// The NGUI prefabs are loaded before the crosshair prefab is instantiated below.
			prefabsManager_.Load(PrefabHolders.NGuiPrefabsHolder);
            
			GameState gameState = SingletonManager.Get<GameState>();

			isPrivateIsland_ = gameState.type == GameStateType.PrivateIsland;
			isOtherPlayerIsland_ = gameState.type == GameStateType.OtherPlayerIsland;

			hudWindow_ = new HUDWindow(isOtherPlayerIsland_);

			if (!isOtherPlayerIsland_)
			{
				inventoryWindow_ = new InventoryWindow(isPrivateIsland_);
				inventoryWindow_.OnRecipeLibraryClicked += HandleRecipeLibraryClick;
				storageWindow_ = new StorageWindow();
				recipeLibraryWindow_ = new RecipeLibraryWindow();

				// If no PVPInstancesManager is registered, selectIslandWindow_ stays null, and
				// GoPvp and OpenSelectPVPWindow then only skip the window.
				if (SingletonManager.Contains<PVPInstancesManager>())
				{
					selectIslandWindow_ = new SelectIslandWindow();
				}

				// The craft window exists only on a private island. Its recipe-library click and
				// the buildings manager's OpenCraftWindow event are hooked here and unhooked in
				// Clear.
				if (isPrivateIsland_)
				{
					craftWindow_ = new CraftWindow();
					craftWindow_.OnRecipeLibraryClicked += HandleRecipeLibraryClick;
					buildingsManager_.OpenCraftWindow += HandleOpenCraftWindow;
				}
			}

			GenerateButtons();

			// On mobile builds crossHair_ stays null, so ShowCrosshair only switches the player
			// controller.
			if (!CompileConstants.MOBILE)
			{
				crossHair_ = prefabsManager_.InstantiateNGUIIn<UnityEngine.Transform>(PrefabNamesNGUI.CrossHair, nguiManager_.UiRoot.gameObject);
			}

			// Syncs the start state with the cursor. A hidden cursor shows the crosshair and
			// enables the controller; a visible cursor does the reverse.
			ShowCrosshair(!cursorManager_.Visible);
			cursorManager_.VisibleChanged += OnCursorVisibleChanged;

			hudWindow_.InventoryButtonClicked += HandleInventoryClick;
			hudWindow_.MenuButtonClicked += HandleMenuClick;
			hudWindow_.HomeButtonClicked += HandleHomeClick;

			rateMeWindow_ = new RateMeWindow();
		}

		public void ShowRateWindow()
		{
			windowsManager_.ToggleWindow(rateMeWindow_);
		}
		
		private void OnCursorVisibleChanged(object sender, BoolEventArguments e)
		{
			ShowCrosshair(!e.Value);
		}

		private void HandleOpenCraftWindow(object sender, System.EventArgs e)
		{
			windowsManager_.ToggleWindow(craftWindow_);
		}

		private void HandleMenuClick(object sender, System.EventArgs e)
		{
			windowsManager_.ToggleInGameMenu();
		}

		private void HandleHomeClick(object sender, System.EventArgs e)
		{
			if (pvpInstancesManager_ != null)
			{
				pvpInstancesManager_.GoHome();
			}
		}

		private void HandleInventoryClick(object sender, System.EventArgs e)
		{
			windowsManager_.ToggleWindow(inventoryWindow_);
		}

		private void HandleRecipeLibraryClick(object sender, System.EventArgs e)
		{
			windowsManager_.ToggleWindow(recipeLibraryWindow_);
		}

		private void GenerateButtons()
		{
			if (!isOtherPlayerIsland_)
			{
				// The E hotkey is added only where the inventory window was created.
				inputManager_.AddHotkey(KeyCode.E, () => windowsManager_.ToggleWindow(inventoryWindow_));
			}

			// The debug button appears for admins or in editor builds, and each press flips
			// voxelDebug.active.
			if (slotManager_.isAdmin || CompileConstants.EDITOR)
			{
				VoxelDebug voxelDebug;

				SingletonManager.Get(out voxelDebug);

				sideMenuManager_.AddLeftButton(Localisations.Get("UI_LeftSideMenu_Debug"), KeyCode.I, delegate ()
				{
					voxelDebug.active = !voxelDebug.active;
				});
			}

			if (slotManager_.isAdmin)
			{
				sideMenuManager_.AddLeftButton(Localisations.Get("UI_LeftSideMenu_PvP"), KeyCode.P, GoPvp);

				// Admins get a Home button only when they are not already on their private island.
				if (!isPrivateIsland_)
				{
					sideMenuManager_.AddLeftButton(Localisations.Get("UI_LeftSideMenu_Home"), KeyCode.H, GoHome);
				}
			}
		}

		private void GoHome()
		{
			if (pvpInstancesManager_!=null)
			{
				pvpInstancesManager_.GoHome();
			}
		}

		private void GoPvp()
		{
			// The instance list is requested with -1 and false only while the selector exists and
			// is hidden. Either way, the window is then passed to ToggleWindow with an empty
			// description.
			if(selectIslandWindow_ != null && !selectIslandWindow_.Visible)
			{
				pvpInstancesManager_.GetPVPInstances(-1, false);
			}
			
			OpenSelectPVPWindow(string.Empty);
		}

		public void OpenStorageWindow()
		{
			// Off a private island this call does nothing, even though storageWindow_ exists on
			// common islands.
			if(isPrivateIsland_)
			{
				windowsManager_.ToggleWindow(storageWindow_);
			}
		}

		public void OpenSelectPVPWindow(string description)
		{
			if (selectIslandWindow_ != null)
			{
				selectIslandWindow_.SetDescription(description);
				windowsManager_.ToggleWindow(selectIslandWindow_);
			}
		}

		public event System.EventHandler<System.EventArgs> MessagePopupButtonClicked;

		/// <summary>
		/// Raises MessagePopupButtonClicked with this as sender, and only when there is at least
		/// one subscriber.
		/// </summary>
		private void HandlePopupButtonClick()
		{
			if (MessagePopupButtonClicked != null)
			{
				MessagePopupButtonClicked(this, new System.EventArgs());
			}
		}

		/// <summary>
		/// Both targets may be missing: the crosshair on mobile and the PlayerManager when it is
		/// not registered. Each is guarded on its own.
		/// </summary>
		private void ShowCrosshair(bool show)
		{
			if(crossHair_ != null)
			{
				crossHair_.gameObject.SetActive(show);
			}
			
			if(playerManager_ != null)
			{
				// The controller is switched with this as the requester, alongside VoxelSandbox's
				// own requests.
				playerManager_.PlayerController.SetEnabledPlease(this, show);
			}
		}

		/// <summary>
		/// Mirrors the constructor. It removes the same handlers and clears the same windows under
		/// the same isOtherPlayerIsland_ and isPrivateIsland_ checks, so those flags must not
		/// change in between.
		/// </summary>
		public override void Clear()
		{
			cursorManager_.VisibleChanged -= OnCursorVisibleChanged;
			hudWindow_.InventoryButtonClicked -= HandleInventoryClick;
			hudWindow_.MenuButtonClicked -= HandleMenuClick;
			hudWindow_.HomeButtonClicked -= HandleHomeClick;

			hudWindow_.Clear();

			if (!isOtherPlayerIsland_)
			{
				inventoryWindow_.OnRecipeLibraryClicked -= HandleRecipeLibraryClick;

				inventoryWindow_.Clear();
				storageWindow_.Clear();

				if (selectIslandWindow_ != null)
				{
					selectIslandWindow_.Clear();
				}

				if (isPrivateIsland_)
				{
					buildingsManager_.OpenCraftWindow -= HandleOpenCraftWindow;

					craftWindow_.OnRecipeLibraryClicked -= HandleRecipeLibraryClick;

					craftWindow_.Clear();
				}
			}
		}
	}
}
