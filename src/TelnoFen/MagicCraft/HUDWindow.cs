/*
 * Builds the in-game heads-up display and relays its button clicks as events. The constructor
 * takes shared managers from SingletonManager and instantiates NGUI prefabs. On another player's
 * island it adds a label and a home button. Otherwise it adds the quick-slot panel, the inventory
 * button and the slot and number-key subscriptions. In both cases it adds the menu button, debug
 * panel, popup box and island-visit target. A repeating timer writes the time left to the
 * top-center label once the time manager has an end timestamp. Clear removes only what the
 * constructor's branch on isOtherPlayerIsland_ subscribed.
 */
using System;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft;
using TelnoFen.MagicCraft.Infrastructure;
using TelnoFen.MagicCraft.Logic;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.Utils;
using TelnoFen.VoxelEngine;
using UnityEngine;

namespace TelnoFen.MagicCraft
{
	public class HUDWindow : GameWindow
	{
		private SlotManager slotManager_;
        private PrefabsManager prefabsManager_;
		private NGUIManager nguiManager_;
		private InputManager inputManager_;
        private TimeManager timeManager_;
		private UnityTimer timer_;
	
		private UIButton menuButton_;
		private InventoryButtonHierarchy inventoryButton_;
		
		public event EventHandler<EventArgs> MenuButtonClicked;
		public event EventHandler<EventArgs> InventoryButtonClicked;
		public event EventHandler<EventArgs> HomeButtonClicked;

		/// <summary>
		/// Set only on the player's own island and null otherwise, as are
		/// bottomPanelSlotsController and inventoryButton_.
		/// </summary>
		public PlayerPanelHierarchy BottomPlayerPanel { get; private set; }
		
		private SlotController bottomPanelSlotsController;

		/// <summary>
		/// Kept so Clear unsubscribes from exactly the handlers the constructor attached in the
		/// matching branch.
		/// </summary>
		private bool isOtherPlayerIsland_;
		
		public HUDWindow(bool isOtherPlayerIsland)
			: base(true, true)
		{
			this.isOtherPlayerIsland_ = isOtherPlayerIsland;
			
			SingletonManager.Get<SlotManager>(out this.slotManager_);
		    SingletonManager.Get<PrefabsManager>(out this.prefabsManager_);
			SingletonManager.Get<NGUIManager>(out this.nguiManager_);
			SingletonManager.Get<InputManager>(out this.inputManager_);
            SingletonManager.Get<TimeManager>(out this.timeManager_);

	        this.prefabsManager_.Load(PrefabHolders.NGuiPrefabsHolder);

			if (isOtherPlayerIsland)
			{
				// The timer's HandleTimer later writes to this same label once an end timestamp is
				// known.
				this.nguiManager_.UiRoot.TopCenterLabel.text = 
					string.Format(Localisations.Get("UI_Observing_Other_Player_Island"), DataStorage.otherPlayerName);

				var homeButton = this.prefabsManager_.InstantiateNGUIIn<UIButton>(
					PrefabNamesNGUI.UIHomeButtonGreen, 
					this.nguiManager_.UiRoot.BottomCenterContainer.gameObject);
				
				EventDelegate.Add(homeButton.onClick, this.HandleGoHomeClick);

				var homeButtonLabel = homeButton.GetComponentInChildren<UILabel>();

				homeButtonLabel.text = Localisations.Get("UI_LeftSideMenu_Home");
			}
			else
			{
				BottomPlayerPanel = this.prefabsManager_.InstantiateNGUIIn<PlayerPanelHierarchy>(
					PrefabNamesNGUI.UIPlayerPanel,
					this.nguiManager_.UiRoot.PlayerPanelContainer.gameObject);

				BottomPlayerPanel.PlayerPanel.SetAnchor(this.nguiManager_.UiRoot.PlayerPanelContainer.transform);

				this.bottomPanelSlotsController = new SlotController('p', BottomPlayerPanel.Table, null, PrefabNamesNGUI.UIPlayerPanelSlot);

				// Restores the highlight to the slot the slot manager already has selected, or to
				// index 0 when none is selected.
				var slotIndex = slotManager_.SelectedSlot == null ? 0 : slotManager_.SelectedSlot.index;
				this.bottomPanelSlotsController.SelectSlotByIndex(slotIndex);

				this.inventoryButton_ = this.prefabsManager_.InstantiateNGUIIn<InventoryButtonHierarchy>(
					PrefabNamesNGUI.UIInventoryButton,
					this.nguiManager_.UiRoot.InventoryButtonContainer.gameObject);

				// Desktop builds show E as the inventory hotkey hint; on mobile the label keeps
				// whatever the prefab has.
				if (!CompileConstants.MOBILE)
				{
					this.inventoryButton_.bindKeyLabel.text = KeyCode.E.ToString();
				}

				// NGUI's EventDelegate.Set replaces any handlers already on the list, whereas the
				// home button above uses Add, which appends.
				EventDelegate.Set(this.inventoryButton_.button.onClick, this.HandleInventoryClick);

				this.slotManager_.OnPanelUpdated += this.UpdateView;
				this.slotManager_.ActiveSlotChanged += this.OnActiveSlotChanged;
				
				// Number keys choose quick slots through HandleInputManagerButtonPressed.
				this.inputManager_.ButtonAlphaReleased += this.HandleInputManagerButtonPressed;
			}

			this.menuButton_ = this.prefabsManager_.InstantiateNGUIIn<UIButton>(
				PrefabNamesNGUI.UIMenuButton,
				this.nguiManager_.UiRoot.TopLeftContainer.gameObject);

			EventDelegate.Set(this.menuButton_.onClick, this.HandleMenuClick);

			VoxelDebug voxelDebug;
			SingletonManager.Get<VoxelDebug>(out voxelDebug);
			voxelDebug.debugHierarchy = this.prefabsManager_.InstantiateNGUIIn<DebugHierarchy>(
				PrefabNamesNGUI.UIDebugPanel,
				this.nguiManager_.UiRoot.BottomRightContainer.gameObject);

			// The popup and the target are stored on NGUIManager, so code outside this window
			// reaches them through it.
			this.nguiManager_.UIPopUp = this.prefabsManager_.InstantiateNGUIIn<UIPopupMessageBox>(
				PrefabNamesNGUI.UIPopUpMessageBox,
				this.nguiManager_.UiRoot.TopCenterContainer.gameObject);

			// Position the panel
			this.nguiManager_.UIPopUp.transform.localPosition = new Vector3(0, -150f,0);

			this.nguiManager_.targetHierarchy = this.prefabsManager_.InstantiateNGUIIn<TargetHierarchy>(
				PrefabNamesNGUI.UITarget,
				this.nguiManager_.UiRoot.TopRightContainer.gameObject);
			this.nguiManager_.targetHierarchy.goToIslandLabel.text = Localisations.Get("UI_Visit_Other_Player_Island");

			if (!CompileConstants.MOBILE)
			{
				this.inputManager_.AddHotkey(KeyCode.O, this.nguiManager_.GoToOtherPlayerIsland);
				// KeyCode.O prints as "O", so the label reads as the localised text followed by "
				// (O)".
				this.nguiManager_.targetHierarchy.goToIslandLabel.text += String.Format(" ({0})", KeyCode.O);
			}

			this.nguiManager_.RemoveTarget();
			
			// The end timestamp can arrive after construction, so the timer start is retried each
			// time the time manager reports one.
			this.timeManager_.OnEndTimeReceived += this.HandleEndTimeReceived;
			
			// Ticks every second once started; it is started only through TryStartTimer.
			this.timer_ = new UnityTimer(1f, false);
			this.timer_.repeat = true;
			this.timer_.Completeted += this.HandleTimer;
            
			this.TryStartTimer();
		}
		
		/// <summary>
		/// These three click handlers only forward to their events, so a click with no listener
		/// does nothing.
		/// </summary>
		private void HandleMenuClick()
		{
			if (this.MenuButtonClicked != null)
			{
				this.MenuButtonClicked(this, new EventArgs());
			}
		}
		
		private void HandleInventoryClick()
		{
			if (this.InventoryButtonClicked != null)
			{
				this.InventoryButtonClicked(this, new EventArgs());
			}
		}

		private void HandleGoHomeClick()
		{
			if (this.HomeButtonClicked != null)
			{
				this.HomeButtonClicked(this, new EventArgs());
			}
		}
		
		private void HandleEndTimeReceived(object sender, EventArgs e)
		{
			TryStartTimer();
		}

        private void TryStartTimer()
        {
            // While EndTimestamp is still 0 the timer is not started, and HandleEndTimeReceived
            // tries again later.
            if (this.timeManager_.EndTimestamp != 0)
            {
                this.timer_.Start();
            }
        }

        private void HandleTimer()
        {
            // Each tick recomputes the remaining time from the current and end timestamps instead
            // of counting down locally.
            this.nguiManager_.UiRoot.TopCenterLabel.text = TimeUtils.GetTimeLeft(
                this.timeManager_.CurrentTimestamp,
                this.timeManager_.EndTimestamp);
        }

		private void OnActiveSlotChanged(object sender, MessageEventArguments e)
		{
			BottomPlayerPanel.DescriptionLabel.text = e.Message;
			// Rewinding before playing restarts the animation on every slot change instead of
			// continuing a running one.
			BottomPlayerPanel.DescriptionTween.ResetToBeginning();
			BottomPlayerPanel.DescriptionTween.PlayForward();
		}

		private void HandleScroll(object sender, InputEventArgs e)
		{
			var currentSlot = bottomPanelSlotsController.currentSelectedSlotIndex;
			currentSlot += e.scrollDelta > 0 ? 1 : -1;

			if (currentSlot < 0)
			{
				currentSlot = bottomPanelSlotsController.slotCount - 1;
			}

			currentSlot = currentSlot % bottomPanelSlotsController.slotCount;
			
			bottomPanelSlotsController.SelectSlotByIndex(currentSlot);
		}

		private void HandleInputManagerButtonPressed(object sender, InputEventArgs e)
		{
			// Only events carrying a number key select a slot; the number minus one is the index,
			// so key 1 selects index 0 and key 3 index 2.
			if (e.alpha.HasValue)
			{
				bottomPanelSlotsController.SelectSlotByIndex(e.alpha.Value - 1);
			}
		}

		/// <summary>
		/// Redraws the quick-slot panel whenever the slot manager reports that the panel changed.
		/// </summary>
		private void UpdateView(object sender, EventArgs e)
		{
			this.bottomPanelSlotsController.UpdateView();
		}

		public override void Clear()
		{
			// These subscriptions and the slot controller exist only on the player's own island,
			// so they are torn down only then; the time subscription and timer exist in both
			// cases.
			if (!isOtherPlayerIsland_)
			{
				this.slotManager_.OnPanelUpdated -= this.UpdateView;
				this.slotManager_.ActiveSlotChanged -= this.OnActiveSlotChanged;

				this.inputManager_.ButtonAlphaReleased -= this.HandleInputManagerButtonPressed;

				this.bottomPanelSlotsController.Clear();
			}

            this.timeManager_.OnEndTimeReceived -= this.HandleEndTimeReceived;

			this.timer_.Completeted -= this.HandleTimer;
			this.timer_.Stop();
		}
	}
}
