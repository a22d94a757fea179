/*
 * The craft window of a placed building: a craft tab with the workbench grid size inside its own
 * window. BuildingsManager makes the building's grid current before the window is shown; showing
 * and hiding the window shows and hides the tab.
 */
using System;
using TelnoFen.Infrastructure;

namespace TelnoFen.MagicCraft
{
	public class CraftWindow : GameWindow
	{
		private readonly CraftWindowHierarchy windowHierarchy_;
		private readonly CraftSubwindow craftSubwindow_;

		public event EventHandler<EventArgs> OnRecipeLibraryClicked;

		public CraftWindow()
			: base(true, true)
		{
			exclusiveGroup = 1;

			PrefabsManager prefabsManager;
			NGUIManager nguiManager;
			SingletonManager.Get(out prefabsManager);
			SingletonManager.Get(out nguiManager);

			prefabsManager.Load(PrefabHolders.NGuiPrefabsHolder);

			windowHierarchy_ = prefabsManager.InstantiateNGUIIn<CraftWindowHierarchy>(
				PrefabNamesNGUI.UICraftWindow,
				nguiManager.UiRoot.gameObject);

			craftSubwindow_ = new CraftSubwindow(false);
			craftSubwindow_.OnRecipeLibraryButtonClicked += HandleRecipeLibraryClick;
			SetParent(craftSubwindow_.windowHierarchy.transform, windowHierarchy_.transform);
			craftSubwindow_.container.SetActive(false);

			SetContent(windowHierarchy_.transform, false, true);

			ViewChanged += HandleViewChanged;
		}

		private void HandleViewChanged(object sender, BoolEventArguments e)
		{
			craftSubwindow_.UpdateVisibility(Visible);
		}

		private void HandleRecipeLibraryClick(object sender, EventArgs e)
		{
			if (OnRecipeLibraryClicked != null)
			{
				OnRecipeLibraryClicked(this, e);
			}
		}

		public override void Clear()
		{
			craftSubwindow_.OnRecipeLibraryButtonClicked -= HandleRecipeLibraryClick;
			craftSubwindow_.Clear();
		}
	}
}
