/*
 * Applies per-block rules to voxels read and written through the VoxelManager given to the
 * constructor. An irregular update can turn dirt into value 11. CanBuildBlock decides placement
 * from the voxel under the target cell and the clicked side. A changed voxel is passed to each
 * neighbour, which may revert or be popped. BuildVoxelLogic writes a new voxel into the free cell
 * with a derived rotation, or over a replaceable voxel. The VoxelInteraction and HandController
 * come from setters and must be set before the neighbour and build paths call into them.
 */
using System;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.Content;
using UnityEngine;

namespace TelnoFen.VoxelEngine.BlockLogic
{
    public class BlockLogicManager
    {
        /// <summary>
        /// Sentinel rotation meaning that neither the torch rule nor the stair rule chose one, so
        /// BuildVoxelLogic falls back to the rotation from the hand controller.
        /// </summary>
        private const byte RotationNotAssigned = 255;

        private readonly VoxelManager voxelManager_;
        private VoxelInteraction voxelInteraction_;
        private HandController handController_;

        public BlockLogicManager(VoxelManager manager)
        {
            voxelManager_ = manager;
        }

        /// <summary>
        /// A null argument is ignored, so any interaction set earlier stays in place;
        /// SetHandController below follows the same rule.
        /// </summary>
        public void SetVoxelInteraction(VoxelInteraction interaction)
        {
            if (interaction != null)
            {
                voxelInteraction_ = interaction;
            }
        }

        public void SetHandController(HandController handController)
        {
            if (handController != null)
            {
                handController_ = handController;
            }
        }

        /// <summary>
        /// Only a dirt voxel acts. It becomes value 11 when the cell above is transparent and has
        /// value 0, and a value-11 voxel sits on one of four sides, either level with it or one
        /// cell higher.
        /// </summary>
        public void IrregularUpdate(VoxelKey GlobalKey)
        {
            var Voxel = new VoxelWrap();

            voxelManager_.GetVoxel(Voxel, GlobalKey);

            if (Voxel == null) return;

            // for dirt grass -> grass to covered grass and back
            if (Voxel.Value == ContentMap.VoxelSettings.dirtVoxelId)
            {
                var current = new VoxelWrap();
                voxelManager_.GetVoxel(current, GlobalKey + VoxelKey.KeyPY);

                if (current.Transparency)
                {
                    var covered = false;
                    // Side indices handed to BoxSide.GetDirection; the loop tests each one at the
                    // same height and then one cell up.
                    var sides = new byte[] { 0, 4, 1, 5 };

                    voxelManager_.GetVoxel(current, GlobalKey + VoxelKey.KeyPY);

                    if (current != null && current.Value == 0)
                    {
                        for (var i = 0; i < 4; i++)
                        {
                            voxelManager_.GetVoxel(current, GlobalKey + BoxSide.GetDirection(sides[i]));
                            if (current != null && current.Value == 11)
                            {
                                covered = true;
                                break;
                            }

                            voxelManager_.GetVoxel(current, GlobalKey + BoxSide.GetDirection(sides[i]) + VoxelKey.KeyPY);
                            if (current != null && current.Value == 11)
                            {
                                covered = true;
                                break;
                            }

                        }
                    }

                    // After the break, current still holds the matching neighbour just read, so
                    // that neighbour's light alpha decides the change; with alpha 0 the dirt stays
                    // as it is.
                    if (covered)
                    {
                        if (current.light.a > 0)
                        {
                            Voxel.Value = 11;
                        }
                    }
                    // Both outcomes of the transparent-above branch end the update here.
                    return;
                }
            }
        }

        /// <summary>
        /// Returns false when there are no settings, and true when the placed voxel has no flags.
        /// Otherwise the voxel below the empty cell decides: a NotBuildOnGround block over solid
        /// ground is refused, and a NotBuildOnWallOrCeil block over a missing or transparent cell
        /// is refused. A torch is refused when clickedSide is 2.
        /// </summary>
        public bool CanBuildBlock(ushort newValue, VoxelKey EmptyGlobalKey, VoxelKey BusyGlobalKey, byte clickedSide = 0)
        {
            if (voxelManager_.Settings == null) return false;
            VoxelData standingOnVoxelData;
            var standingOnVoxel = new VoxelWrap();
            voxelManager_.GetVoxel(standingOnVoxel, BusyGlobalKey);
            voxelManager_.Settings.GetVoxelData(standingOnVoxel.Value, out standingOnVoxelData);

            VoxelData placingVoxelData;
            voxelManager_.Settings.GetVoxelData(newValue, out placingVoxelData);

            if (!placingVoxelData.AnyFlag) return true;

            var ground = new VoxelWrap();
            voxelManager_.GetVoxel(ground, EmptyGlobalKey + VoxelKey.KeyNY);
            // A missing or transparent voxel below counts as no ground, so the block would hang
            // from a wall or ceiling.
            var showningGroundAsTransparent = ground == null || ground.Transparency;
            if (placingVoxelData.NotBuildOnGround && !showningGroundAsTransparent) return false;
            if (placingVoxelData.NotBuildOnWallOrCeil && showningGroundAsTransparent) return false;
            if (placingVoxelData.TorchRotation && clickedSide == 2) return false;
            return true;
        }

        /// <summary>
        /// Builds the global key as the local key from IndexToKeyHex plus the chunk key times
        /// ChunkSize. For example, ChunkSize 16, chunk key (1,0,2) and local key (3,4,5) give
        /// (19,4,37). It then calls OnNeibourChanged once for each entry in BoxSide.sides.
        /// </summary>
        public void NotifyNeibours(VoxelChunk chunk, int LocalIndex)
        {
            if (chunk == null) return;
            var changedVoxel = new VoxelWrap();
            chunk.GetVoxel(LocalIndex, changedVoxel);

            if (changedVoxel == null) return;

            var GlobalKey = VoxelMath.IndexToKeyHex(LocalIndex) + chunk.ChunkKey * voxelManager_.Settings.ChunkSize;

            for (var i = 0; i < BoxSide.sides.Length; i++)
            {
                OnNeibourChanged(changedVoxel, GlobalKey, BoxSide.sides[i]);
            }

        }

        /// <summary>
        /// Shifts the key onto the neighbour on NeibourSide and looks up that neighbour's data and
        /// mesh builder; neighbours without flags are left alone.
        /// </summary>
        private void OnNeibourChanged(VoxelWrap ChangedVoxel, VoxelKey GlobalKey, byte NeibourSide)
        {
            GlobalKey += BoxSide.GetDirection(NeibourSide);
            var neibourVoxel = new VoxelWrap();
            voxelManager_.GetVoxel(neibourVoxel, GlobalKey);
            if (neibourVoxel == null) return;

            VoxelData data;
            MeshBuilder builder;
            voxelManager_.Settings.GetMeshData(neibourVoxel.Value, out data, out builder);

            if (!data.AnyFlag) return;

            // On side 3, a ChangeWhenCovered neighbour holding value 11 goes back to dirt when the
            // changed voxel is not transparent.
            if (data.ChangeWhenCovered && NeibourSide == 3)
            {
                if (neibourVoxel.Value == 11 && !ChangedVoxel.Transparency)
                {
                    neibourVoxel.Value = (ushort)ContentMap.VoxelSettings.dirtVoxelId;
                }
            }

            // A torch seen from any side but 3 is popped when the side given by DirToSide for its
            // rotation equals NeibourSide.
            if (data.TorchRotation && NeibourSide != 3)
            {
                var dir = VoxelMath.DirectionFromRotation(neibourVoxel.Rotation);
                if (VoxelMath.DirToSide[dir] == NeibourSide)
                {
                    voxelInteraction_.PopSelectedVoxel(GlobalKey, neibourVoxel, false, true);
                }
            }

            // A flagged neighbour drawn with CrossBuilder is popped when it lies on side 2.
            var cross = builder as CrossBuilder;
            if (NeibourSide == 2 && cross != null)
            {
                voxelInteraction_.PopSelectedVoxel(GlobalKey, neibourVoxel, false, true);
            }
        }

        // void build block, try to get and build a torch voxel if needed.
        public bool BuildVoxelLogic(VoxelEventArgs VoxFree, VoxelEventArgs VoxFull, ushort value, byte clickedSide, Vector3 PlayerPos, Vector3 clickPoint = default(Vector3))
        {
            // Reads the data of the free cell, the full cell and the new value before choosing
            // which cell receives the new value.
            VoxelData voxelFreeData;
            voxelManager_.Settings.GetVoxelData(VoxFree.Voxel.Value, out voxelFreeData);

            VoxelData voxelFullData;
            voxelManager_.Settings.GetVoxelData(VoxFull.Voxel.Value, out voxelFullData);

            VoxelData voxelNewData;
            voxelManager_.Settings.GetVoxelData(value, out voxelNewData);

            var chunkFree = VoxFree.Voxel.parent;
            var chunkFull = VoxFull.Voxel.parent;

            // With no data or a non-replaceable full voxel, the value goes into the free cell.
            // Otherwise the full voxel is popped and overwritten in place.
            if (voxelFullData == null || !voxelFullData.Replaceble)
            {
                var PlayerPosKey = new VoxelKey(PlayerPos);
                var BelowPlayerPosKey = PlayerPosKey + VoxelKey.KeyNY;

                // Building into the player's own cell or the cell below it is refused, and nothing
                // changes.
                if (VoxFree.GlobalKey.Equals(PlayerPosKey) || VoxFree.GlobalKey.Equals(BelowPlayerPosKey))
                {
                    return false;
                }

                var torchRotation = RotationNotAssigned;
                if (voxelNewData != null)
                {
                    if (voxelNewData.TorchRotation)
                    {
                        // A torch faces the mirrored clicked side, converted to a direction and
                        // packed with 0 as the second part.
                        var mirroredClickedDir = BoxSide.mirror[clickedSide];
                        mirroredClickedDir = VoxelMath.SideToDir[mirroredClickedDir];
                        var packedRotation = VoxelMath.PackRotation(mirroredClickedDir, 0);
                        torchRotation = packedRotation;
                    }

                    if (voxelNewData.StairRotation)
                    {
                        var mirroredClickedDir = BoxSide.mirror[clickedSide];
                        mirroredClickedDir = VoxelMath.SideToDir[mirroredClickedDir];
                        // This is the fractional height of the click within its block. y = 2.3
                        // gives 0.3 (lower half) and y = 2.7 gives 0.7 (upper half). The (int)
                        // cast truncates toward zero.
                        var clickHeightInBlock = clickPoint.y - (int)clickPoint.y;
                        if (clickHeightInBlock < 0.5f)
                        {
                            // Lower half: direction d becomes (d+3)%4, packed with 0 first; for
                            // example, d = 0 becomes 3. The same variable then holds the packed
                            // rotation.
                            mirroredClickedDir = (byte)((mirroredClickedDir + 3) % 4);

                            mirroredClickedDir = VoxelMath.PackRotation(0, mirroredClickedDir);
                        }
                        else
                        {
                            // Upper half: d becomes (3-d+2)%4, packed with 5 first; for example, d
                            // = 0 gives 3, then 1.
                            mirroredClickedDir = (byte)(3 - mirroredClickedDir);
                            mirroredClickedDir = (byte)((mirroredClickedDir + 2) % 4);

                            mirroredClickedDir = VoxelMath.PackRotation(5, mirroredClickedDir);
                        }
                        torchRotation = mirroredClickedDir;
                    }
                }

                if (torchRotation == RotationNotAssigned)
                {
                    // Needs SetHandController to have run; the hand's quaternion is converted to a
                    // packed rotation.
                    var rotation = handController_.GetHandledRotation();
                    torchRotation = VoxelMath.QuaternionToRotor(rotation);
                }

                // Writes the value and rotation into the free cell's own chunk, then reports the
                // change.
                chunkFree.SetVoxel(VoxFree.LocalIndex3D, value, true, true, torchRotation);
                voxelInteraction_.SendVoxelValueChanged(VoxFree);
            }
            else
            {
                // PopSelectedVoxel runs on the old voxel before SetVoxel overwrites it. No
                // rotation is passed on this path.
                var global = VoxelMath.Index3DToGlobalKey(chunkFull.Index3D, VoxFull.LocalIndex3D);

                voxelInteraction_.PopSelectedVoxel(global, VoxFull.Voxel, false, true);

                chunkFull.SetVoxel(VoxFull.LocalIndex3D, value, true, true);

                voxelInteraction_.SendVoxelValueChanged(VoxFull);
            }

            return true;
        }
    }
}
