/*
 * Turns player input into voxel edits on the current island: building on click, timed digging
 * while a dig gesture is held, and area removal in creative mode. Every frame UnityUpdate casts a
 * ray from the player camera, advances the dig through BeginDig and ContinueDig, and moves the
 * cursor. A removed block goes through PopSelectedVoxel, which plays effects, spawns loot or
 * raises VoxelDestroyed, and clears the cell in its chunk. Refusals set flags that ApplyHit turns
 * into pop-up messages once the hand controller reports a hit. Start must be called after
 * construction so the per-frame update is subscribed and the initial loot is spawned.
 */
using TelnoFen.FX;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.GameStates;
using TelnoFen.MagicCraft.Logic;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.MagicCraft.Sound;
using TelnoFen.VoxelEngine.VoxelEffects;
using System;
using UnityEngine;

namespace TelnoFen.VoxelEngine
{

    public class VoxelInteraction : IDisposable
    {
        private SoundManager soundManager_;
        public HandController handController { get; private set; }
        public bool allowBuild = true;
        public bool allowDig = true;
        public bool CrackingAvailable = true;
        public bool enabled = true;
        public bool creativeMode;
        public InstrumentInteraction InstrumentInteraction;
        public float rayCastDistance;
        public bool restrictSpawn;
        private ushort handArticulId_ = 1;
        public Island currentIsland;
        private bool isCommonIsland_;
        private bool isOtherPlayerIsland_;
        private bool allowBuildAndDig_;
        private CameraManager cameraManager_;
        private InputManager inputManager_;
        private Vector3 checkPosition_;
        private bool digging_;
        private bool diggingStarted_;
        private float digStartTime;
        /// <summary>
        /// Seconds a dig gesture must last before it counts as digging; mobile waits longer.
        /// </summary>
        private float digStartPause = CompileConstants.MOBILE ? 0.35f : 0.01f;
        /// <summary>
        /// Largest pointer travel since DigStart for which the gesture still starts digging instead
        /// of being cancelled.
        /// </summary>
        private float digStartDistance = 20f;
        private FXManager FXManager_;
        private bool hit;
        private float lastDigStartTime_;
        private VoxelWrap selectedVoxel_;
        private VoxelKey selectedKey_;
        private UnityEvent unityEvent_;
        private VoxelCracks voxelCracks_;
        private VoxelCursor voxelCursor_;
        private VoxelManager voxelManager_;
        /// <summary>
        /// Key under the pointer on the current frame, or (-1, -1, -1) when nothing is hit;
        /// selectedKey_ is the key a dig began on and is compared to detect a change of target.
        /// </summary>
        VoxelKey SelectedKey = new VoxelKey();
        private Vector2 diggingStartPosition_;
        private PlayerManager playerManager_;
        private PlayerStatus playerStatus_;
        /// <summary>
        /// Seconds needed to break the selected block, set by BeginDig from the block and the item
        /// in hand.
        /// </summary>
        private float digTime_ = 3f;
        private NGUIManager NGUIManager_;
        private VoxelDebug voxelDebug_;
        public LootManager LootManager { get; private set; }
        readonly Color MessageColor = new Color(1.000f, 0.300f, 0.000f);

        public event EventHandler<InteractiveVoxelArgs> InteractiveVoxelAdded;

        public event EventHandler<InteractiveVoxelArgs> InteractiveVoxelClicked;

        public event EventHandler<InteractiveVoxelArgs> InteractiveVoxelRemoved;

        public event EventHandler<VoxelDestroyArgs> VoxelDestroyed;

        public event EventHandler<VoxelEventArgs> VoxelValueChanged;

        public event EventHandler<VoxelEventArgs> HandItemChanged;

        /// <summary>
        /// The setter records the item in the player status and raises HandItemChanged only on the
        /// common island and only when the id actually changes.
        /// </summary>
        public ushort HandArticulId
        {
            get { return this.handArticulId_; }
            set
            {
                if (this.handArticulId_ != value)
                {
                    this.handArticulId_ = value;
                    this.playerStatus_.handArtikul = this.handArticulId_;
                    if (this.isCommonIsland_ && this.HandItemChanged != null)
                    {
                        var args = new VoxelEventArgs();
                        args.Update(this.handArticulId_);
                        this.HandItemChanged(this, args);
                    }
                }

                // Runs even when the id is unchanged, so the next dig frame goes back through
                // BeginDig and recomputes the dig time for the item now held.
                this.selectedVoxel_ = null;
            }
        }

        /// <summary>
        /// Every write is mirrored into the player status so other code can see whether the player
        /// is digging.
        /// </summary>
        private bool Digging
        {
            get
            {
                return this.digging_;
            }
            set
            {
                this.digging_ = value;
                this.playerStatus_.isDigging = this.digging_;
            }
        }

        /// <summary>
        /// Collects the shared managers, reads the game state type once to fix the other-player and
        /// common island flags, and wires the hand controller's hit event and the cursor visibility
        /// event.
        /// </summary>
        public VoxelInteraction(Island currentIsland, VoxelManager voxelManager)
        {
            this.voxelManager_ = voxelManager;

            SingletonManager.Get<UnityEvent>(out this.unityEvent_);
            SingletonManager.Get<CameraManager>(out this.cameraManager_);
            SingletonManager.Get<InputManager>(out this.inputManager_);
            SingletonManager.Get<FXManager>(out this.FXManager_);
            SingletonManager.Get<PlayerStatus>(out this.playerStatus_);
            SingletonManager.Get<NGUIManager>(out this.NGUIManager_);
            SingletonManager.Get<VoxelDebug>(out this.voxelDebug_);
            SingletonManager.Get<SoundManager>(out this.soundManager_);

            var gameState = SingletonManager.Get<GameState>();
            this.isOtherPlayerIsland_ = gameState.type == GameStateType.OtherPlayerIsland;
            this.isCommonIsland_ = gameState.type == GameStateType.CommonIsland;

            this.allowBuild = this.allowDig = true;

            var cameraManager = SingletonManager.Get<CameraManager>();
            this.voxelManager_.Settings.reaycastCamera = cameraManager.PlayerCamera;

            this.voxelManager_.BlockLogic.SetVoxelInteraction(this);

            var cursorManager = SingletonManager.Get<CursorManager>();
            // Building and digging are only allowed while the cursor is hidden; the handler keeps
            // allowBuildAndDig_ as the inverse of cursor visibility.
            cursorManager.VisibleChanged += this.HandleCursorVisibleChanged;
            cursorManager.SetVisiblePlease(this, false);

            this.playerManager_ = SingletonManager.Get<PlayerManager>();
            this.handController = this.playerManager_.PlayerController.handController;
            this.handController.HitEvent += this.HitHappened;
            this.voxelManager_.BlockLogic.SetHandController(this.handController);

            this.InstrumentInteraction = new InstrumentInteraction();

            // The cursor exists only on non-mobile builds, and every use of it below checks the
            // same constant first.
            if (!CompileConstants.MOBILE)
                this.voxelCursor_ = new VoxelCursor();
            this.voxelCracks_ = new VoxelCracks();

            this.LootManager = new LootManager();

            this.creativeMode = false;
            this.rayCastDistance = ContentMap.ClientSettings.InteractionDistance;
        }

        public void DigEnd(object sender, InputEventArgs e)
        {
            this.Digging = false;
            this.diggingStarted_ = false;
        }

        public void DigStart(object sender, InputEventArgs e)
        {
            // Digging is only switched on if input is enabled, digging is allowed and the cursor
            // is hidden (or the build is mobile); the start time and pointer position feed the
            // pause and distance checks in UnityUpdate.
            this.Digging = enabled && this.allowDig && (this.allowBuildAndDig_ || CompileConstants.MOBILE);
            this.diggingStarted_ = false;
            this.diggingStartPosition_ = e.pointerPosition;
            this.digStartTime = Time.unscaledTime;
        }

        /// <summary>
        /// Only the VoxelValueChanged subscribers are cleared here.
        /// </summary>
        public void Dispose()
        {
            this.VoxelValueChanged = null;
        }

        public void HandleClick(object sender, InputEventArgs args)
        {
            if (enabled)
            {
                VoxelEventArgs hitVoxel, freeVoxel;
                Vector3 point;
                byte sideIndex;
                // The ray also reports which face was hit, which the building logic needs to place
                // the new block.
                VoxelRayCastWrap(this.inputManager_.Target, out freeVoxel, out hitVoxel, out point, out sideIndex);

                if (this.InteractiveVoxelClicked != null)
                {
                    if (hitVoxel != null)
                    {
                        if (hitVoxel.Voxel != null)
                        {
                            if (hitVoxel.Voxel.Value != 0)
                            {
                                // A click on a non-empty voxel that belongs to a building artikul
                                // raises InteractiveVoxelClicked, marks the input as used and
                                // returns, so no block is built on that click.
                                foreach (var artikul in ContentMap.Artikuls.Values)
                                {
                                    // The first artikul whose voxel id matches, with a building id
                                    // and the building type, decides the building; later matches are ignored.
                                    if (artikul.voxel_id != 0 && artikul.voxel_id == hitVoxel.Voxel.Value && artikul.building_id != 0 && artikul.type_id == ArtikulTypeId.Building)
                                    {
                                        hitVoxel.Update((ushort)artikul.id);
                                        this.InteractiveVoxelClicked(this,
                                            new InteractiveVoxelArgs(hitVoxel.GlobalKey.ToPositionId(), artikul.building_id, hitVoxel.GlobalKey));
                                        args.used = true;
                                        return;
                                    }
                                }
                            }

                        }

                    }
                }

                // From here the click is a build attempt; the refusal flags are cleared so
                // ApplyHit only reports the outcome of this click.
                this.handController.SingleHit();

                this.CantBuildBlockHeightForbidden = false;
                this.CantBuildBlockForbidden = false;
                this.CantDigBlockForbidden = false;
                // Building needs build permission, a hidden cursor or a mobile build, a non-empty
                // hand and an unlocked voxel manager.
                if (allowBuild && (allowBuildAndDig_ || CompileConstants.MOBILE) && this.HandArticulId != 0 && !this.voxelManager_.lockChanges)
                {
                    var artikul = ContentMap.Artikuls[this.HandArticulId];
                    // Items with no voxel form cannot be placed.
                    if (artikul.voxel_id == 0)
                        return;

                    var voxel = ContentMap.Voxels[artikul.voxel_id];
                    // Outside creative mode a voxel type with durability zero or below cannot be
                    // built.
                    if (voxel.durability <= 0 && !this.creativeMode)
                        return;

                    var buildArtikulID = (ushort)artikul.voxel_id;
                    if (freeVoxel != null && freeVoxel.Voxel != null)
                    {
                        // Permission is checked against the empty cell the block would fill; a
                        // refusal sets the flag read by ApplyHit.
                        if (!this.currentIsland.CanBuild || this.isOtherPlayerIsland_ || !currentIsland.IsAllowChange(freeVoxel.GlobalKey))
                        {
                            this.CantBuildBlockForbidden = true;
                            return;
                        }
                        if (!this.voxelManager_.BlockLogic.CanBuildBlock(buildArtikulID, freeVoxel.GlobalKey, hitVoxel.GlobalKey, sideIndex))
                        {
                            return;
                        }
                        // The new block can only be written into a chunk that has reached the
                        // Rendered state.
                        bool allowed = freeVoxel.Voxel != null && freeVoxel.Voxel.parent != null && freeVoxel.Voxel.parent.Is(ChunkState.Rendered);
                        if (allowed == false)
                        {
                            // The height message is only raised for cells at y 255 or above; other
                            // unrendered chunks just log a warning.
                            if (freeVoxel.GlobalKey.y >= 255)
                                this.CantBuildBlockHeightForbidden = true;
                            Log.Warning("Unable to change voxel - chunk not Rendered! " + freeVoxel.Voxel.parent);
                        }
                        else if (this.voxelManager_.BlockLogic.BuildVoxelLogic(freeVoxel, hitVoxel, buildArtikulID, sideIndex, this.cameraManager_.PlayerCamera.transform.position, point))
                        {
                            // After a successful build, a building artikul also raises
                            // InteractiveVoxelAdded with the new cell's key.
                            if (this.InteractiveVoxelAdded != null)
                                if (artikul.building_id != 0 && artikul.type_id == ArtikulTypeId.Building)
                                {
                                    this.InteractiveVoxelAdded(this, new InteractiveVoxelArgs(freeVoxel.GlobalKey.ToPositionId(), artikul.building_id, freeVoxel.GlobalKey));
                                }
                            args.used = true;
                        }
                    }
                }
            }
        }

        public void SendVoxelValueChanged(VoxelEventArgs voxel)
        {
            if (this.VoxelValueChanged != null)
            {
                this.VoxelValueChanged(this, voxel);
            }
        }

        /// <summary>
        /// Removes the block at the given global position; particle controls the burst effect and
        /// update is passed to the chunk when the cell is cleared.
        /// </summary>
        public void PopSelectedVoxel(VoxelKey position, VoxelWrap voxel, bool particle = true, bool update = true)
        {
            // Effects and loot are centred on the cell, half a unit from its minimum corner on
            // each axis.
            if (particle)
                this.MakeEffects(position.ToVector3() + Vector3.one * 0.5f, voxel.Value, true);

            // Loot is dropped only outside creative mode and only when restrictSpawn is false.
            if (!this.creativeMode && !restrictSpawn)
            {
                ushort lootArtikul = LootLogic.GetLootArtikul(voxel.Value);
                this.LootManager.SpawnLoot(lootArtikul, position.ToVector3() + Vector3.one * 0.5f, null, position);
            }

            // Converts the global key to a chunk-local key; for example with a chunk size of 16,
            // chunk key (1, 0, 2) and position (20, 5, 35), the local key is (4, 5, 3), which is
            // then turned into the chunk's flat index.
            VoxelKey key = position - (voxel.parent.ChunkKey * this.voxelManager_.Settings.ChunkSize);
            int index3D = VoxelMath.KeyToIndexHex(key);
            voxel.parent.SetVoxel(index3D, 0, true, update);

            // VoxelDestroyed is raised only when restrictSpawn is set, so a removal either drops
            // loot or raises this event, never both.
            if (this.VoxelDestroyed != null && this.restrictSpawn)
            {
                this.VoxelDestroyed(this, new VoxelDestroyArgs(position));
            }
        }

        internal void HandleButtonReleased(object sender, InputEventArgs e)
        {
        }

        /// <summary>
        /// Outside creative mode this only logs the empty cell in front of the player; in creative
        /// mode it runs the same dig steps as UnityUpdate and then removes the hit block at once.
        /// </summary>
        internal void HandleMouseRightClick(object sender, InputEventArgs e)
        {
            VoxelEventArgs hitVoxel, freeVoxel;
            Vector3 point;
            VoxelRayCastWrap(this.inputManager_.Target, out freeVoxel, out hitVoxel, out point);

            if (!this.creativeMode)
            {
                if (freeVoxel == null)
                {
                    Log.Info("Null voxel raycast!");
                    return;
                }
                if (freeVoxel.Voxel == null)
                {
                    Log.Info("Null voxel at " + freeVoxel.GlobalKey.ToString());
                    return;
                }
                Log.Info(freeVoxel.Voxel.ToString(true));
            }
            else
            {
                // A pending hit from the hand controller is turned into messages and effects
                // before the dig state is advanced.
                if (this.hit)
                    this.ApplyHit(hitVoxel, point);

                if (this.Digging)
                {
                    if (hitVoxel != null)
                    {
                        this.SelectedKey = hitVoxel.GlobalKey;
                    }
                    else
                    {
                        this.SelectedKey.Set(-1, -1, -1);
                    }

                    // Here the hit chunk must be Rendered, whereas the per-frame update checks
                    // Interactable instead.
                    if (hitVoxel != null && hitVoxel.Voxel != null && hitVoxel.Voxel.parent.Is(ChunkState.Rendered))
                    {
                        if (this.selectedVoxel_ == null)
                        {
                            this.BeginDig(hitVoxel, freeVoxel);
                        }
                        else
                        {
                            this.ContinueDig(hitVoxel, freeVoxel, point);
                        }
                    }
                    else
                    {
                        this.handController.StopHit();
                    }
                }
                else
                {
                    this.selectedVoxel_ = null;
                    this.handController.StopHit();
                    this.voxelCracks_.Hide();
                }

                // Creative removal does not wait for the dig time: any non-empty hit block is
                // removed on this click.
                if (hitVoxel != null)
                    if (hitVoxel.Voxel != null)
                        if (hitVoxel.Voxel.Value != 0)
                            this.PopSelectedVoxel(hitVoxel.GlobalKey, hitVoxel.Voxel);
            }
        }

        /// <summary>
        /// Subscribes the per-frame update and spawns the loot items present at start.
        /// </summary>
        internal void Start()
        {
            this.unityEvent_.Subscribe(UnityEventType.Update, this.UnityUpdate);
            this.LootManager.SpawnInitialLootItems();
        }

        /// <summary>
        /// Starts a dig on the hit block: stores the target, picks the dig time and starts the hand
        /// animation; when digging is refused the dig time is made very large so ContinueDig never
        /// reaches a step of 1.
        /// </summary>
        private void BeginDig(VoxelEventArgs VoxelFull, VoxelEventArgs VoxelFree)
        {
            this.selectedVoxel_ = VoxelFull.Voxel;
            selectedKey_ = VoxelFull.GlobalKey;

            if (this.selectedVoxel_ != null)
            {
                VoxelsEntries voxelBalance = ContentMap.Voxels[this.selectedVoxel_.Value];

                CantDigBlockIndestructable = false;
                // Durability zero marks a block that cannot be dug, except in creative mode where
                // the normal tool-based dig time applies.
                if (voxelBalance.durability == 0)
                {
                    if (creativeMode)
                        this.digTime_ = this.InstrumentInteraction.GetDigTime(this.selectedVoxel_.Value, this.HandArticulId);
                    else
                    {
                        // The return skips the permission check and the cracks, so only the
                        // indestructible message is shown on the next hit.
                        this.digTime_ = 3.1536e+08f;
                        CantDigBlockIndestructable = true;
                        this.handController.StartHit();
                        return;
                    }
                }
                else
                {
                    this.digTime_ = this.InstrumentInteraction.GetDigTime(this.selectedVoxel_.Value, this.HandArticulId);
                }
                CantBuildBlockForbidden = false;
                CantDigBlockForbidden = false;

                this.lastDigStartTime_ = Time.unscaledTime;

                // The island must allow digging, must not belong to another player and must allow
                // changes at this key.
                if (this.currentIsland.CanDig && !this.isOtherPlayerIsland_ && currentIsland.IsAllowChange(VoxelFull.GlobalKey))
                {
                    VoxelData currentVoxel;
                    voxelManager_.Settings.GetVoxelData(this.selectedVoxel_.Value, out currentVoxel);
                    // Cracks are shown unless the voxel data marks the block as having none;
                    // missing voxel data still shows cracks.
                    if (currentVoxel == null || !currentVoxel.NoCracks)
                    {
                        this.voxelCracks_.Set(this.SelectedKey, voxelBalance.model_id, this.selectedVoxel_.Rotation);
                        // The crack shader step starts at 9.99 and falls toward 0.01 as the dig
                        // progresses.
                        if (this.voxelCracks_.SharedMaterial != null)
                            this.voxelCracks_.SharedMaterial.SetFloat("_Step", 10 - 0.01f);
                    }
                }
                else
                {
                    this.digTime_ = 3.1536e+08f;
                    CantDigBlockForbidden = true;
                }
                this.handController.StartHit();
            }
        }

        /// <summary>
        /// Removes every non-empty block in the 5 by 5 by 5 cube centred on source, 125 cells in
        /// all, without particles.
        /// </summary>
        private void BigPopSelectedVoxel(VoxelKey source)
        {
            var min = new VoxelKey(source.x - 2, source.y - 2, source.z - 2);
            var max = new VoxelKey(source.x + 2, source.y + 2, source.z + 2);
            var free = new VoxelWrap();
            VoxelKey position;
            position = new VoxelKey();
            for (position.y = min.y; position.y <= max.y; ++position.y)
            {
                for (position.z = min.z; position.z <= max.z; ++position.z)
                {
                    for (position.x = min.x; position.x <= max.x; ++position.x)
                    {
                        // The same wrapper is passed to GetVoxel for each position.
                        this.voxelManager_.GetVoxel(free, position);
                        if (free != null)
                        {
                            if (free.Value != 0)
                            {
                                // Only the centre cell asks its chunk to update, and only when
                                // that chunk is Interactable.
                                bool updateModel = position.Equals(source) && free.parent.Interactable;
                                this.PopSelectedVoxel(position, free, false, updateModel);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances a running dig: step is elapsed time over dig time, so with a dig time of 2
        /// seconds and 1 second elapsed the step is 0.5 and the crack value becomes 10 - 0.5 * 9.99
        /// = 5.005.
        /// </summary>
        private void ContinueDig(VoxelEventArgs VoxelFull, VoxelEventArgs VoxelFree, Vector3 point)
        {
            float time = Time.unscaledTime - this.lastDigStartTime_;
            float step = time / this.digTime_;

            // Aiming at another cell cancels the dig; clearing selectedVoxel_ makes the next frame
            // start a fresh dig through BeginDig.
            if (!this.selectedKey_.Equals(VoxelFull.GlobalKey))
            {
                this.lastDigStartTime_ = Time.unscaledTime;
                this.voxelCracks_.Hide();
                this.selectedVoxel_ = null;
                this.handController.StopHit();
            }
            else if (step >= 1)
            {
                // The dig is finished: a non-empty block is removed, while an already empty cell
                // only hides the cursor.
                this.voxelCracks_.Hide();
                if (VoxelFull.Voxel.Value != 0)
                    this.PopSelectedVoxel(SelectedKey, VoxelFull.Voxel);
                else
                    if (!CompileConstants.MOBILE)
                    this.voxelCursor_.SetVisible(false);
                this.selectedVoxel_ = null;
                this.handController.StopHit();
            }
            else
            {
                if (this.voxelCracks_.SharedMaterial != null)
                    this.voxelCracks_.SharedMaterial.SetFloat("_Step", 10 - step * 9.99f);
            }
        }

        /// <summary>
        /// allowBuildAndDig_ is true exactly while the cursor is hidden.
        /// </summary>
        private void HandleCursorVisibleChanged(object sender, BoolEventArguments e)
        {
            this.allowBuildAndDig_ = !e.Value;
        }

        /// <summary>
        /// Only sets a flag; the hit is handled on the next update or creative click through
        /// ApplyHit.
        /// </summary>
        private void HitHappened(object sender, EventArgs args)
        {
            this.hit = true;
        }
        bool CantDigBlockIndestructable = false;
        bool CantDigBlockForbidden = false;
        bool CantBuildBlockForbidden = false;
        bool CantBuildBlockHeightForbidden = false;

        /// <summary>
        /// Consumes the pending hit, shows a pop-up for each refusal flag set by the last build or
        /// dig attempt, and plays the hit effect at the ray's hit point.
        /// </summary>
        private void ApplyHit(VoxelEventArgs VoxelFull, Vector3 point)
        {
            this.hit = false;
            if (VoxelFull != null && VoxelFull.Voxel != null)
            {
                string MessageKeyDig = string.Empty;
                string MessageKeyBuild = string.Empty;
                // Message keys are chosen by island kind, checked in order: another player's
                // island, a private island, then a PVP island, where the lobby texts are used if
                // digging is not allowed.
                if (isOtherPlayerIsland_)
                {
                    MessageKeyDig = @"Message_DigForbidden_Lobby";
                    MessageKeyBuild = @"Message_BuildForbidden_Lobby";
                }
                else if (currentIsland.IsPrivateIsland)
                {
                    MessageKeyDig = @"Message_DigForbidden_Private";
                    MessageKeyBuild = @"Message_BuildForbidden_Private";
                }
                else if (currentIsland.IsPVPIsland)
                {
                    if (currentIsland.CanDig)
                    {
                        MessageKeyDig = @"Message_DigForbidden";
                        MessageKeyBuild = @"Message_BuildForbidden";
                    }
                    else
                    {
                        MessageKeyDig = @"Message_DigForbidden_Lobby";
                        MessageKeyBuild = @"Message_BuildForbidden_Lobby";
                    }
                }
                if (CantDigBlockForbidden)
                    LocalizedMessage(MessageKeyDig, MessageColor);

                if (CantBuildBlockForbidden)
                    LocalizedMessage(MessageKeyBuild, MessageColor);

                if (CantBuildBlockHeightForbidden)
                    LocalizedMessage("Message_BuildForbidden_Height", MessageColor);

                if (CantDigBlockIndestructable)
                    LocalizedMessage("Message_BlockIndestructable", MessageColor);

                // The small burst is used for a hit; a removed block uses the large one.
                this.MakeEffects(point, VoxelFull.Voxel.Value, false);
            }
        }

        private void LocalizedMessage(string key, Color color)
        {
            NGUIManager_.SetPopUpMessage(Localisations.Get(key), color);
        }

        /// <summary>
        /// Emits particles textured from the block's first UV (sand uses its third) and plays the
        /// block's sound group; empty blocks produce nothing.
        /// </summary>
        private void MakeEffects(Vector3 point, ushort block, bool size)
        {
            if (block == 0)
                return;

            VoxelData voxel;
            voxelManager_.Settings.GetVoxelData(block, out voxel);
            var uv = Vector2.zero;

            if (voxel != null)
            {
                uv = voxel.TexUVs[0].uv;

                if (block == 11) //sand
                    uv = voxel.TexUVs[2].uv;
            }

            FXManager_.ParticleController.Emit(point, size, uv);

            // Blocks without voxel data or without a positive sound group fall back to group 2.
            int soundID = 0;
            if(voxel != null && voxel.soundGroup > 0)
            {
                soundID = voxel.soundGroup; //берем группу звука блока
            }
            else
            {
                soundID = 2; // ставим звук по умолчанию, как у стоуна
            }
            soundManager_.PlaySound(point, soundID);
        }

        /// <summary>
        /// Runs every frame: hand rotation is always updated, and the rest only while input is
        /// enabled, digging is allowed and the cursor is hidden or the build is mobile.
        /// </summary>
        void UnityUpdate()
        {
            this.handController.UpdateRotation();
            if (enabled && allowDig)
            {
                if ((allowBuildAndDig_ || CompileConstants.MOBILE))
                {
                    VoxelEventArgs hitVoxel, freeVoxel;
                    Vector3 point;
                    VoxelRayCastWrap(this.inputManager_.Target, out freeVoxel, out hitVoxel, out point);

                    if (this.hit)
                        this.ApplyHit(hitVoxel, point);

                    if (this.Digging)
                    {
                        if (!this.diggingStarted_)
                        {
                            // A new dig gesture first waits out the start pause; after it, a
                            // pointer that moved less than digStartDistance starts digging, and
                            // one that moved further cancels it, so a drag is not treated as a
                            // dig.
                            var pauseOver = (Time.unscaledTime - this.digStartTime) > this.digStartPause;
                            if (pauseOver)
                            {
                                // For example, with a distance limit of 20, a pointer that moved
                                // 30 since DigStart cancels the dig, while one that moved 5 starts
                                // it.
                                var distance = Vector2.Distance(this.diggingStartPosition_, this.inputManager_.PointerPosition);
                                bool notMove = distance < this.digStartDistance;
                                if (notMove)
                                    this.diggingStarted_ = true;
                                else
                                    this.Digging = false;
                            }
                        }
                        else
                        {
                            if (hitVoxel != null)
                            {
                                this.SelectedKey = hitVoxel.GlobalKey;
                            }
                            else
                            {
                                this.SelectedKey.Set(-1, -1, -1);
                            }

                            // Digging only proceeds on blocks in Interactable chunks; otherwise
                            // the hand animation stops.
                            if (hitVoxel != null && hitVoxel.Voxel != null && hitVoxel.Voxel.parent.Interactable)
                            {
                                if (this.selectedVoxel_ == null)
                                {
                                    this.BeginDig(hitVoxel, freeVoxel);
                                }
                                else
                                {
                                    this.ContinueDig(hitVoxel, freeVoxel, point);
                                }
                            }
                            else
                            {
                                this.handController.StopHit();
                            }
                        }
                    }
                    else
                    {
                        this.selectedVoxel_ = null;
                        this.handController.StopHit();
                        this.voxelCracks_.Hide();
                    }

                    // With nothing hit, the cursor and cracks are hidden and the rest of the frame
                    // is skipped.
                    if (hitVoxel == null)
                    {
                        if (!CompileConstants.MOBILE)
                            this.voxelCursor_.SetVisible(false);

                        this.voxelCracks_.Hide();
                        return;
                    }

                    if (!CompileConstants.MOBILE)
                    {
                        this.voxelCursor_.Set(hitVoxel.GlobalKey);

                        VoxelsEntries voxelBalance = null;
                        if (hitVoxel.Voxel != null)
                        {
                            if (ContentMap.Voxels.ContainsKey(hitVoxel.Voxel.Value))
                            {
                                voxelBalance = ContentMap.Voxels[hitVoxel.Voxel.Value];
                            }
                        }

                        // The cursor is hidden over blocks whose durability is zero and stays
                        // visible when no balance entry is found.
                        this.voxelCursor_.SetVisible(voxelBalance != null ? voxelBalance.durability != 0 : true);

                        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.V) && voxelBalance != null)
                        {
                            // Pressing V turns the block to its next of 24 orientations, wrapping
                            // 23 back to 0, and marks its chunk Displayed.
                            hitVoxel.Voxel.Rotation = (byte)((hitVoxel.Voxel.Rotation + 1) % 24);
                            hitVoxel.Voxel.parent.UpdateState(ChunkState.Displayed);
                        }
                    }

                    if (this.creativeMode)
                    {
                        // In creative mode holding Q removes the cube around the hit block on
                        // every frame it is held.
                        if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.Q) && hitVoxel.Voxel != null && hitVoxel.Voxel.Value != 0)
                        {
                            this.BigPopSelectedVoxel(hitVoxel.GlobalKey);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same raycast without the face index, for callers that do not build.
        /// </summary>
        void VoxelRayCastWrap(Vector3 screenPosition, out VoxelEventArgs Free, out VoxelEventArgs Busy, out Vector3 point)
        {
            byte placeholder;
            VoxelRayCastWrap(screenPosition, out Free, out Busy, out point, out placeholder);
        }

        /// <summary>
        /// Casts from the player camera's position along the ray through the screen point, up to
        /// rayCastDistance, and points the debug view at the hit block or turns it off when nothing
        /// is hit.
        /// </summary>
        void VoxelRayCastWrap(Vector3 screenPosition, out VoxelEventArgs Free, out VoxelEventArgs Busy, out Vector3 point, out byte side)
        {
            var camera = cameraManager_.PlayerCamera;
            Vector3 direction = camera.ScreenPointToRay(screenPosition).direction;
            this.voxelManager_.worker.VoxelRaycast(camera.transform.position, direction, this.rayCastDistance, out Free, out Busy, out point, out side);
            if (Busy != null)
            {
                voxelDebug_.LookAtVoxel = Busy.GlobalKey;
                voxelDebug_.look = true;
            }
            else
            {
                voxelDebug_.look = false;
            }
        }
    }

}
