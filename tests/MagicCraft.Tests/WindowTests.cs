// The island's windows and what they drive: recipe matching of the craft grids (CraftManager,
// CraftMediator), taking a craft and the leftovers on closing, buildings opening their grid, and
// the window manager showing the sign-in form with its blocks.
using System;
using System.Collections.Generic;
using System.Linq;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft;
using TelnoFen.MagicCraft.Authorization;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.MagicCraft.Models;
using UnityEngine;
using Xunit;
using static MagicCraft.Tests.TestGame;

namespace MagicCraft.Tests
{
	/// <summary>
	/// xUnit runs tests in the same "Engine" collection one after another, never in parallel,
	/// because each of them resets and refills the same static game state.
	/// </summary>
	[Collection("Engine")]
	public class WindowTests : IDisposable
	{
		/// <summary>
		/// Artikul ids shared by the content tables and the grids. Brick is the only result whose
		/// recipe is not handmade.
		/// </summary>
		const int Stone = 1, Plank = 2, Workbench = 10, Tool = 11, Brick = 12;

		readonly CraftManager craftManager_;

		/// <summary>
		/// The content tables are filled before the managers are added and OnDataLoaded runs, so
		/// the craft manager reads these recipes.
		/// </summary>
		public WindowTests()
		{
			ResetGame();
			SingletonManager.Init();

			ContentMap.ClientSettings = new ClientSettingsEntries { backpackCraftSize = 9, workbenchCraftSize = 9 };
			ContentMap.Artikuls = new[] { Stone, Plank, Workbench, Tool, Brick }
				.ToDictionary(id => id, id => new ArtikulsEntries { id = id, title = "a" + id, stack_size = 64 });
			ContentMap.RecipeGroups = new Dictionary<int, RecipeGroupsEntries>();
			ContentMap.Recipes = new Dictionary<int, RecipesEntries>
			{
				{ 1, new RecipesEntries { id = 1, artikul_id = Workbench, artikul_cnt = 1, handmade = 1 } },
				{ 2, new RecipesEntries { id = 2, artikul_id = Tool, artikul_cnt = 1, handmade = 1 } },
				{ 3, new RecipesEntries { id = 3, artikul_id = Brick, artikul_cnt = 4, handmade = 0 } },
			};
			// Each tuple is (recipe, x, y, artikul, count). Recipe 1 is a 2x2 square of planks.
			// Recipe 2 has stones at (0,0) and (0,1) and two planks at (1,1). Recipe 3 is two
			// stones side by side, two in each cell.
			var items = new List<(int recipe, int x, int y, int artikul, int count)>
			{
				(1, 0, 0, Plank, 1), (1, 1, 0, Plank, 1), (1, 0, 1, Plank, 1), (1, 1, 1, Plank, 1),
				(2, 0, 0, Stone, 1), (2, 0, 1, Stone, 1), (2, 1, 1, Plank, 2),
				(3, 0, 0, Stone, 2), (3, 1, 0, Stone, 2),
			};
			// Entry ids run 1 to 9 from each tuple's position in the list.
			ContentMap.RecipeItems = items.Select((item, i) => new RecipeItemsEntries
				{ id = i + 1, recipe_id = item.recipe, x = item.x, y = item.y, artikul_id = item.artikul, artikul_cnt = item.count })
				.ToDictionary(entry => entry.id);
			// Binds recipe 3 (Brick) to the workbench building type.
			ContentMap.RecipeBuildings = new Dictionary<int, RecipeBuildingsEntries>
			{
				{ 1, new RecipeBuildingsEntries { id = 1, recipe_id = 3, building_id = BuildingType.WorkBench } },
			};

			SingletonManager.Add<BuildingsManager>();
			craftManager_ = SingletonManager.Add<CraftManager>();
			craftManager_.OnDataLoaded();
			// Every test starts in the backpack grid.
			craftManager_.SelectMediator("backpack_mediator");
		}

		/// <summary>
		/// Resets again so the static state does not carry over into the next test of the
		/// collection.
		/// </summary>
		public void Dispose()
		{
			ResetGame();
		}

		/// <summary>
		/// Follows currentMediator, so after a building is opened it reads that building's grid.
		/// </summary>
		CraftMediator Grid { get { return craftManager_.currentMediator; } }

		/// <summary>
		/// craftSlots is indexed row first, so y comes before x.
		/// </summary>
		void Put(int x, int y, int artikul, int count)
		{
			Grid.craftSlots[y][x].artikul = (ushort)artikul;
			Grid.craftSlots[y][x].count = count;
		}

		/// <summary>
		/// The square sits at offset (1,1), not at the origin. Each cell needs one plank. The cells
		/// hold 3, 2, 5 and 4 planks, so the smallest count, 2, gives two workbenches.
		/// </summary>
		[Fact]
		public void APatternMatchesWhereverItSitsAndMultipliesByTheScarcestIngredient()
		{
			Put(1, 1, Plank, 3); Put(2, 1, Plank, 2);
			Put(1, 2, Plank, 5); Put(2, 2, Plank, 4);

			Grid.CheckForRecipe();

			Assert.Equal(CraftState.CanCraft, Grid.craftState);
			Assert.Equal((Workbench, 2), ((int)Grid.resultCraftSlot.artikul, Grid.resultCraftSlot.count));
		}

		/// <summary>
		/// Recipe 2 with its columns swapped puts the stones in column 1 and the plank in column 0.
		/// Nothing matches, so the state stays Initial.
		/// </summary>
		[Fact]
		public void TheMirroredPatternIsNotTheRecipe()
		{
			Put(1, 0, Stone, 1); Put(1, 1, Stone, 1); Put(0, 1, Plank, 2);

			Grid.CheckForRecipe();

			Assert.Equal(CraftState.Initial, Grid.craftState);
			Assert.True(Grid.resultCraftSlot.IsEmpty);
		}

		/// <summary>
		/// The plank cell holds 1 where the recipe needs 2.
		/// </summary>
		[Fact]
		public void FewerItemsInACellThanTheRecipeNeedsGiveNoResult()
		{
			Put(0, 0, Stone, 1); Put(0, 1, Stone, 1); Put(1, 1, Plank, 1);

			Grid.CheckForRecipe();

			Assert.Null(Grid.selectedRecipe);
		}

		/// <summary>
		/// In the backpack grid the stones match no recipe. Opening the workbench gives min(4/2,
		/// 5/2) = 2 crafts, and each craft yields 4, so the result is 8 bricks.
		/// </summary>
		[Fact]
		public void ABuildingRecipeIsMadeOnlyInTheGridOfItsBuilding()
		{
			var buildings = SingletonManager.Get<BuildingsManager>();
			int opened = 0;
			buildings.OpenCraftWindow += (s, e) => opened++;
			Put(0, 0, Stone, 4); Put(1, 0, Stone, 5);
			Grid.CheckForRecipe();
			Assert.Null(Grid.selectedRecipe);

			buildings.AddBuilding("7_3_9", BuildingType.WorkBench, 7, 3, 9);
			buildings.OpenBuilding("7_3_9");
			// The cells are filled again on the grid that is now current.
			Put(0, 0, Stone, 4); Put(1, 0, Stone, 5);
			Grid.CheckForRecipe();

			Assert.Equal(1, opened);
			Assert.Equal("7_3_9", Grid.BuildingRef);
			Assert.Equal((Brick, 8), ((int)Grid.resultCraftSlot.artikul, Grid.resultCraftSlot.count));
		}

		/// <summary>
		/// Each craft needs 1, 1 and 2 items, so the grid allows min(3, 2, 7/2) = 2 crafts and 2
		/// tools. The leftovers are 1 stone and 7 - 4 = 3 planks, and they are dropped in that
		/// order.
		/// </summary>
		[Fact]
		public void TakingTheResultConsumesTheIngredientsAndClosingDropsTheLeftovers()
		{
			var crafts = new List<CraftGetResultArgs>();
			var drops = new List<DropItemToLootArgs>();
			craftManager_.OnCraftGetResult += (s, e) => crafts.Add(e);
			craftManager_.OnCraftDropItem += (s, e) => drops.Add(e);
			Put(0, 0, Stone, 3); Put(0, 1, Stone, 2); Put(1, 1, Plank, 7);
			var target = new SlotModel { name = "b5", index = 5 };

			Grid.CheckForRecipe();
			Grid.TakeCraftResult(target);
			craftManager_.DropCraftConsumables();

			Assert.Equal((Tool, 2), ((int)target.artikul, target.count));
			var craft = Assert.Single(crafts);
			// SlotId comes from the target slot's name.
			Assert.Equal((2, Tool, 2, 2, "b5"), (craft.RecipeId, craft.ArticulId, craft.Count, craft.CraftCount, craft.SlotId));
			Assert.Equal(new[] { (Stone, 1), (Plank, 3) }, drops.Select(d => ((int)d.ArticulId, d.Count)));
			Assert.All(drops, d => Assert.True(d.IsDropFromCraft));
			Assert.True(Grid.craftSlots.All(row => row.All(slot => slot.IsEmpty)));
		}

		[Fact]
		public void TheSignInFormSwitchesToRegistrationAndClosingItReportsAllWindowsClosed()
		{
			// Registers the singletons the form and the window manager work with before the form
			// starts.
			SingletonManager.Add<UnityEvent>().Init();
			SingletonManager.Add<PrefabsManager>();
			SingletonManager.Add<CameraManager>();
			SingletonManager.Add<NGUIManager>().Init();
			SingletonManager.Add<CursorManager>().Init();
			SingletonManager.Add<SessionManager>().Init();
			var windows = SingletonManager.Add<WindowsManager>();
			int closed = 0;
			windows.AllWindowsClosed += () => closed++;

			var form = new AuthWindowController();
			form.Start();
			Assert.True(form.Visible);
			// SendMessage("OnClick") stands in for a user click on the block.
			Block<UIButton>(form, "NewAccount").gameObject.SendMessage("OnClick");
			var submit = Block<UIButton>(form, "SubmitButton");
			Assert.NotNull(Block<UIInput>(form, "NewPasswordRepeatField"));
			// Submit stays disabled until the agree toggle is clicked.
			Assert.False(submit.isEnabled);
			Block<UIToggle>(form, "AgreeToggle").gameObject.SendMessage("OnClick");
			Assert.True(submit.isEnabled);

			// Closing the only open window hides it and raises AllWindowsClosed once.
			form.hierarchy.closeButton.gameObject.SendMessage("OnClick");

			Assert.False(form.Visible);
			Assert.False(form.hierarchy.gameObject.activeInHierarchy);
			Assert.Equal(1, closed);
		}

		/// <summary>
		/// Finds the child component whose GameObject has the given name. Single throws if there is
		/// no such block or more than one.
		/// </summary>
		static T Block<T>(AuthWindowController form, string name) where T : Component
		{
			return form.hierarchy.gameObject.GetComponentsInChildren<T>().Single(c => c.gameObject.name == name);
		}
	}
}
