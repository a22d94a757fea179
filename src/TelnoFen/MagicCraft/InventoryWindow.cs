/*
 * Builds the inventory window with two tabs, backpack and craft, each backed by a subwindow
 * registered with a SubwindowManager under its InventorySubwindows id. On a private island the
 * craft tab holds a CraftSubwindow, whose recipe-library button is relayed as
 * OnRecipeLibraryClicked. Otherwise the tab holds a NotAvailableSubwindow. The tab buttons switch
 * subwindows. Each time the window is shown it selects the backpack craft mediator and reopens the
 * last subwindow.
 */
using System;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Managers;

namespace TelnoFen.MagicCraft
{
	public class InventoryWindow : GameWindow
	{
		private PrefabsManager prefabsManager_;
		private NGUIManager nguiManager_;
		private CraftManager craftManager_;
		
		private InventoryWindowHierarchy windowHierarchy_;
		private SubwindowManager subwindowManager_;

		private BackpackSubwindow backpackSubwindow_;
		private CraftSubwindow craftSubwindow_;
		private NotAvailableSubwindow notAvailableSubwindow_;

		private bool isPrivateIsland_;
		
		public event EventHandler<EventArgs> OnRecipeLibraryClicked;

		public InventoryWindow(bool isPrivateIsland)
			: base(true, true)
		{
			this.isPrivateIsland_ = isPrivateIsland;

			this.exclusiveGroup = 1;

			SingletonManager.Get<PrefabsManager>(out this.prefabsManager_);
			SingletonManager.Get<NGUIManager>(out this.nguiManager_);
			SingletonManager.Get<CraftManager>(out this.craftManager_);

			this.subwindowManager_ = new SubwindowManager();

			this.prefabsManager_.Load(PrefabHolders.NGuiPrefabsHolder);

			this.windowHierarchy_ = this.prefabsManager_.InstantiateNGUIIn<InventoryWindowHierarchy>(
				PrefabNamesNGUI.UIInventoryWindow,
				this.nguiManager_.UiRoot.gameObject);

			this.backpackSubwindow_ = new BackpackSubwindow();
			GameWindow.SetParent(this.backpackSubwindow_.windowHierarchy.transform, this.windowHierarchy_.transform);
			this.subwindowManager_.Add((int)InventorySubwindows.Backpack, this.backpackSubwindow_);
			
			this.SetContent(this.windowHierarchy_.transform, false, true);

			if (this.isPrivateIsland_)
			{
				this.craftSubwindow_ = new CraftSubwindow(true);
				this.craftSubwindow_.OnRecipeLibraryButtonClicked += this.HandleRecipeLibraryClick;
				
				GameWindow.SetParent(this.craftSubwindow_.windowHierarchy.transform, this.windowHierarchy_.transform);
				this.subwindowManager_.Add((int)InventorySubwindows.Craft, this.craftSubwindow_);
			}
			else
			{
				this.notAvailableSubwindow_ = new NotAvailableSubwindow();
				GameWindow.SetParent(this.notAvailableSubwindow_.windowHierarchy.transform, this.windowHierarchy_.transform);
				// Registered under the Craft id so the craft tab still has something to show.
				this.subwindowManager_.Add((int)InventorySubwindows.Craft, this.notAvailableSubwindow_);
			}
			
			EventDelegate.Set(this.windowHierarchy_.backpackButton.onClick, 
				()=> this.ShowSubwindow((int)InventorySubwindows.Backpack));

			EventDelegate.Set(this.windowHierarchy_.craftButton.onClick, 
				()=> this.ShowSubwindow((int)InventorySubwindows.Craft));
			
			// Showing and hiding the subwindows is driven from here whenever the window's
			// visibility changes.
			this.ViewChanged += this.HandleViewChanged;
		}

		private void ShowSubwindow(int id)
		{
			this.subwindowManager_.ShowSubwindow(id);
		}

		private void HandleRecipeLibraryClick(object sender, EventArgs e)
		{
			if (this.OnRecipeLibraryClicked != null)
			{
				this.OnRecipeLibraryClicked(this, e);
			}
		}

		private void HandleViewChanged(object sender, BoolEventArguments e)
		{
			if (this.Visible)
			{
				this.craftManager_.SelectMediator("backpack_mediator");
				// The remembered subwindow id indexes toggles directly, so the toggles must be
				// ordered like the InventorySubwindows values.
				this.windowHierarchy_.toggles[subwindowManager_.CurrentSubwindowId].value = true;
				this.subwindowManager_.ShowCurrentSubwindow();
			}
			else
			{
				this.subwindowManager_.HideAllSubwindows();
			}
		}
		
		public override void Clear()
		{
			this.backpackSubwindow_.Clear();
			
			// The craft subwindow exists only on a private island, so it is unhooked and cleared
			// only then.
			if (this.isPrivateIsland_)
			{
				this.craftSubwindow_.OnRecipeLibraryButtonClicked -= this.HandleRecipeLibraryClick;
				this.craftSubwindow_.Clear();
			}
		}
	}
}
