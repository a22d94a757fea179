/*
 * Coordinates play on a loaded island. OnDataLoaded gets managers; when a PlayerManager exists, it
 * also hooks target updates, queues the icons atlas and listens for slot changes. LoadIsland
 * records CurrentIsland and starts map and shape loading. AddInteraction then builds the voxel,
 * shape and actor interaction objects and routes their events to server messages, crystal use and
 * portals. BuildUI creates PlayerWindowsManager and calls UpdateSlot, which needs
 * VoxelInteraction, so the order is LoadIsland, AddInteraction, BuildUI. OnLogicLoaded disables
 * the player controller and Start enables it. The remaining classes turn queued voxel actions into
 * server request dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;
using TelnoFen.Network.Client;
using TelnoFen.Infrastructure;
using TelnoFen.VoxelEngine;
using System;
using TelnoFen.ShapeEngine;
using TelnoFen.Infrastructure.FileSystem;
using TelnoFen.MagicCraft.StaticData;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.MagicCraft.Targeting;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Network.Server;
using DG.Tweening;

namespace TelnoFen.MagicCraft.GameStates
{
	public class VoxelSandbox : Singleton
	{
		public static bool DEBUG = true;

		public VoxelInteraction VoxelInteraction {get;private set;}
		public ShapeInteraction ShapeInteraction { get; private set; }
		public ActorsInteraction ActorsInteraction { get; private set; }
		public EventHandler<EventArgs> WorldBuilded { get; internal set; }

		private QueueManager queueManager_ = null;
		private FilesManager filesManager_ = null;
		private NGUIManager nguiManager_ = null;
		private VoxelManager voxelManager_ = null;
		private ShapeManager shapeManager_ = null;
		private PlayerManager playerManager_ = null;
		private TargetManager targetManager_ = null;
		private SlotManager slotManager_ = null;
		private PVPInstancesManager pvpInstancesManager_ = null;
		private VoxelEnviroment voxelEnviroment_ = null;

		private RateManager rateManager_ = null;

		private Server server_ = null;

		/// <summary>
		/// Holds a portal target that is waiting for the guest rename to finish. -1 means none is
		/// pending.
		/// </summary>
		private int lastCommonIslandId_ = -1;

		/// <summary>
		/// Acts only on islands with an islandsEntry. The first call with firstInPrivate set just
		/// clears the flag. A later call, while rating is not disabled, disables it and shows the
		/// rate window once. Example: visit 1 clears the flag, visit 2 shows the window, visit 3
		/// does nothing. PlayerWindowsManager must already be built.
		/// </summary>
		public void TryShowRateMeWindow()
		{
			if (CurrentIsland.islandsEntry != null)
			{
				if (rateManager_.firstInPrivate)
				{
					rateManager_.firstInPrivate = false;
				}
				else if (!rateManager_.disabled)
				{
					rateManager_.disabled = true;
					PlayerWindowsManager.ShowRateWindow();
				}
			}
		}

		/// <summary>
		/// CurrentIsland set here is read by AddInteraction, so this must run first.
		/// </summary>
		public void LoadIsland(Island currentIsland, bool useDefaultHosting)
		{
			CurrentIsland = currentIsland;
			voxelEnviroment_.LoadMap(currentIsland.MapFileURL, useDefaultHosting);
			shapeManager_.InitLoading(currentIsland);
		}

		public Island CurrentIsland { get; private set; }

		private InGameAuthManager inGameAuthManager;

		public PlayerWindowsManager PlayerWindowsManager { get; private set; }

		public override void OnDataLoaded()
		{
			SingletonManager.Get(out slotManager_);
			SingletonManager.Get(out queueManager_);
			SingletonManager.Get(out filesManager_);
			SingletonManager.Get(out nguiManager_);
			SingletonManager.Get(out voxelManager_);
			SingletonManager.Get(out shapeManager_);
			SingletonManager.Get(out voxelEnviroment_);
			SingletonManager.Get(out rateManager_);
			SingletonManager.TryGet(out server_);
			SingletonManager.TryGet(out playerManager_);
			SingletonManager.TryGet(out pvpInstancesManager_);

			// Without a PlayerManager, no target update is subscribed, no icons atlas is queued
			// and slot changes are not followed.
			if (playerManager_ != null)
			{
				targetManager_ = playerManager_.TargetManager;

				if (targetManager_ != null)
				{
					UnityEvent updateEvent;
					SingletonManager.Get(out updateEvent);
					updateEvent.Subscribe(UnityEventType.Update, targetManager_.Update);
				}

				string atlasFullLocalPath = ContentMap.Atlases[(int)AtlasType.Icons].GetFullBundlePath();

				// The file holder is stored before FillIconsAtlas is queued, so that task can find
				// the loaded bundle.
				nguiManager_.iconsAtlasFileHolder = filesManager_.AddLoadTask(atlasFullLocalPath, FileType.UncompressedBundle);
				queueManager_.AddTask(nguiManager_.FillIconsAtlas);

				slotManager_.ActiveSlotChanged += HandleActiveSlotChanged;
			}
		}

		/// <summary>
		/// Creates one InGameAuthManager on first use and subscribes once, so repeated portal
		/// entries by a guest do not stack Completed handlers.
		/// </summary>
		private void RenameCharater()
		{
			if(inGameAuthManager == null)
			{
				inGameAuthManager = new InGameAuthManager();
				inGameAuthManager.Completed += HandleRenameCompleted;
			}

			inGameAuthManager.SetNameAndSkin();
		}

		/// <summary>
		/// Keeps the controller off under this requester until Start turns it back on.
		/// </summary>
		public override void OnLogicLoaded()
		{
			if (playerManager_ != null)
			{
				playerManager_.PlayerController.SetEnabledPlease(this, false);
			}
		}

		/// <summary>
		/// Builds fresh interaction objects for CurrentIsland, subscribes to their events and hands
		/// them to a new InputObserver.
		/// </summary>
		public void AddInteraction()
		{
			VoxelInteraction = new VoxelInteraction(CurrentIsland, voxelManager_);
			VoxelInteraction.currentIsland = CurrentIsland;

			ShapeInteraction = new ShapeInteraction();
			ShapeInteraction.InteractiveShapeClicked += ShapeClick;
			ShapeInteraction.InteractiveShapeTouched += ShapeTouch;
			ShapeInteraction.InteractiveShapeEnter += ShapeEnter;
			ShapeInteraction.InteractiveShapeExit += ShapeExit;

			ActorsInteraction = new ActorsInteraction();
			ActorsInteraction.ActorTargetClicked += TargetSelect;
			ActorsInteraction.ActorTargetLost += TargetLost;
			ActorsInteraction.TargetAttacked += TargetAttacked;

			InputObserver inputObserver = new InputObserver();
			inputObserver.VoxelInteraction = VoxelInteraction;
			inputObserver.HandController = VoxelInteraction.handController;
			inputObserver.ShapeInteractiion = ShapeInteraction;
			inputObserver.ActorsInteraction = ActorsInteraction;
		}

		private void TargetAttacked(object sender, ActorEventArgs args)
		{
			server_.SendPlayerAttack(args.Target.UserId);
		}

		public void TargetSelect(object sender, ActorEventArgs args)
		{
			server_.SendUpdatePlayerTarget(args.Target.UserId);
		}

		public void TargetLost(object sender, ActorEventArgs args)
		{
			// 0 is sent as the target id to clear the current target.
			server_.SendUpdatePlayerTarget(0);
		}

		public void ShapeClick(object sender, ShapeEventArgs args)
		{
			// Only shapes with an islandObjectEntry act on click, and only crystals, which open
			// storage on a private island.
			if (args.Shape.islandObjectEntry != null)
			{
				if (args.Shape.typeId == ShapeTypes.CRYSTAL)
				{
					UseCrystal();
				}
			}
		}

		public void ShapeTouch(object sender, ShapeEventArgs args)
		{

		}

		public void ShapeEnter(object sender, ShapeEventArgs args)
		{
			// When a portal has both entries, islandObjectEntry wins and its target_id is used.
			if (args.Shape.islandObjectEntry != null && args.Shape.typeId == ShapeTypes.PORTAL)
			{
				UsePortal(args.Shape.islandObjectEntry.target_id);
			}
			else if (args.Shape.commonIslandObjectEntry != null && args.Shape.typeId == ShapeTypes.PORTAL)
			{
				UsePortal(args.Shape.commonIslandObjectEntry.target_id);
			}
		}

		public void ShapeExit(object sender, ShapeEventArgs args)
		{

		}

		public void AddGraphics()
		{
			// A scene light prefab is added only when the voxel settings do not use their own
			// lighting.
			if (!voxelManager_.Settings.useLight)
			{
				PrefabsManager prefabsManager = SingletonManager.Get<PrefabsManager>();

				prefabsManager.Instantiate(PrefabNames.SceneLight,"_cm_");
			}
		}

		/// <summary>
		/// Undoes the disable from OnLogicLoaded, then starts the environment and, if
		/// AddInteraction ran, the voxel interaction.
		/// </summary>
		public void Start()
		{
			if (playerManager_ != null)
			{
				playerManager_.PlayerController.SetEnabledPlease(this, true);
			}

			voxelEnviroment_.Start();

			if (VoxelInteraction != null)
			{
				VoxelInteraction.Start();
			}
		}

		private void UseCrystal()
		{
			PlayerWindowsManager.OpenStorageWindow();
		}

		private bool IsGuest()
		{
			PersistanceUserSettings persSettings;
			PersistanceManager.Get(out persSettings);

			return persSettings.guestPers;
		}

		/// <summary>
		/// Clears any pending target first. id 0 goes home. A guest stores the id and is sent to
		/// rename. Anyone else travels directly. Example: a guest entering portal 5 sets
		/// lastCommonIslandId_ to 5, and HandleRenameCompleted later travels to 5.
		/// </summary>
		private void UsePortal(int id)
		{
			lastCommonIslandId_ = -1;

			if (id == 0)
			{
				pvpInstancesManager_.GoHome();
			}
			else if (IsGuest())
			{
				lastCommonIslandId_ = id;

				RenameCharater();
			}
			else
			{
				TryGoToCommonIsland(id);
			}
		}

		/// <summary>
		/// Marks the stored user as no longer a guest and saves it, then follows the portal target
		/// stored by UsePortal, if any.
		/// </summary>
		private void HandleRenameCompleted()
		{
			PersistanceUserSettings persSettings;
			PersistanceManager.Get(out persSettings);

			persSettings.guestPers = false;

			PersistanceManager.Save(persSettings);

			if (lastCommonIslandId_ >= 0)
			{
				TryGoToCommonIsland(lastCommonIslandId_);
			}
		}

		/// <summary>
		/// Ids not in ContentMap.CommonIslands are ignored. For islands without instant teleport,
		/// the selector opens with the island description before the instance list is requested.
		/// Instant ones only send the request.
		/// </summary>
		private void TryGoToCommonIsland(int id)
		{
			CommonIslandsEntries commonIslandsEntries;
			if (ContentMap.CommonIslands.TryGetValue(id, out commonIslandsEntries))
			{
				Island island = new Island(commonIslandsEntries);

				if (!island.IsInstantTeleportation)
				{
					PlayerWindowsManager.OpenSelectPVPWindow(island.CommonIslandDescription);
				}

				pvpInstancesManager_.GetPVPInstances(id, island.IsInstantTeleportation);
			}
		}

		private void HandleActiveSlotChanged(object sender, MessageEventArguments e)
		{
			UpdateSlot();
		}

		/// <summary>
		/// Needs VoxelInteraction, so AddInteraction must have run. The selected slot's artikul
		/// goes to both the interaction and the player's hand, if there is one.
		/// </summary>
		public void UpdateSlot()
		{
			ushort slotArtikul = slotManager_.SelectedSlot.artikul;

			VoxelInteraction.HandArticulId = slotArtikul;

			if (playerManager_ != null && playerManager_.PlayerController.handController != null)
			{
				playerManager_.PlayerController.handController.UpdateHandItem(slotArtikul);
			}
		}

		/// <summary>
		/// PlayerWindowsManager reads the current GameState and several singletons in its
		/// constructor, so those must be registered before this call.
		/// </summary>
		internal void BuildUI()
		{
			PlayerWindowsManager = new PlayerWindowsManager();

			UpdateSlot();
		}

		/// <summary>
		/// Removes the slot and update subscriptions made in OnDataLoaded, then releases the
		/// environment, the windows and the voxel interaction if they were created.
		/// </summary>
		public override void Dispose()
		{
			slotManager_.ActiveSlotChanged -= HandleActiveSlotChanged;
			if (targetManager_ != null)
			{
				SingletonManager.Get<UnityEvent>().Unsubscribe(UnityEventType.Update, targetManager_.Update);
			}

			voxelEnviroment_.Dispose();

			if(PlayerWindowsManager != null)
			{
				PlayerWindowsManager.Clear();
			}

			if(VoxelInteraction != null)
			{
				VoxelInteraction.Dispose();
			}
		}
	}

	/// <summary>
	/// Batches queued commands for one voxel position into a single request.
	/// </summary>
	public class VoxelActionsServerCommand
	{
		public Queue<LuaServerCommand> voxelServerCommands;

		public VoxelKey position;

		public VoxelActionsServerCommand()
		{
			voxelServerCommands = new Queue<LuaServerCommand>();
		}

		/// <summary>
		/// Writes the position and an actions list into the caller's request, then empties the
		/// queue so each command is sent once. Example: two queued commands produce two action
		/// dictionaries and leave the queue empty.
		/// </summary>
		internal void FillRequest(StringDic request)
		{
			List<object> actions = new List<object>();

			request[LuaServerKeys.POSITION] = position.ToRequest();
			request[LuaServerKeys.ACTIONS] = actions;

			foreach (LuaServerCommand command in voxelServerCommands)
			{
				actions.Add(command.ToStringDic());
			}

			voxelServerCommands.Clear();
		}
	}

	/// <summary>
	/// One server action. Each optional field is written to the request only when it is set.
	/// </summary>
	public class LuaServerCommand
	{
		public string slot_id;
		public UInt16? artikulId = null;
		public VoxelKey? position;
		public string actionName;
		public int? lootId = null;
		public int? count = null;
		public Vector3? lootPosition;
		public string from_slot_id;
		public string to_slot_id;
		public string buildingRef = null;
		public int? rotation = null;

		internal LuaServerCommand(string actionName)
		{
			this.actionName = actionName;
		}

		internal StringDic ToStringDic()
		{
			StringDic dic;

			// With a position, its ToRequest dictionary becomes the base, and the action fields
			// are added to it.
			if (position != null)
			{
				dic = position.Value.ToRequest();
			}
			else
			{
				dic = new StringDic();
			}

			dic[LuaServerKeys.ACTION] = actionName;

			if (slot_id != null)
			{
				dic[LuaServerKeys.SLOT_ID] = slot_id;
			}

			if (from_slot_id != null)
			{
				dic[LuaServerKeys.FROM_SLOT_ID] = from_slot_id;
			}

			if (to_slot_id != null)
			{
				dic[LuaServerKeys.TO_SLOT_ID] = to_slot_id;
			}

			if (buildingRef != null)
			{
				dic[LuaServerKeys.BUILDING_REF] = buildingRef;
			}

			if (artikulId != null)
			{
				// The ushort artikul is stored as an int.
				dic[LuaServerKeys.ARTIKUL_ID] = (int)artikulId.Value;
			}

			if (count != null)
			{
				dic[LuaServerKeys.COUNT] = count.Value;
			}

			if (lootId != null)
			{
				dic[LuaServerKeys.LOOT_ID] = lootId.Value;
			}

			if (lootPosition != null)
			{
				// Loot coordinates go out as three separate double values, not as one vector.
				dic[LuaServerKeys.LOOT_X] = (double)lootPosition.Value.x;
				dic[LuaServerKeys.LOOT_Y] = (double)lootPosition.Value.y;
				dic[LuaServerKeys.LOOT_Z] = (double)lootPosition.Value.z;
			}

			if (rotation != null)
			{
				dic[LuaServerKeys.ROTATION] = rotation.Value;
			}

			return dic;
		}
	}
}
