/*
 * Runs the on-screen debug overlay. The constructor looks up the voxel manager and sandbox state
 * and creates an FPSCounter object. The overlay is switched on by default in the editor. After
 * Init subscribes Update to Unity's update event, each frame shows or hides the debugHierarchy
 * object. While it is visible, each frame rebuilds its text with the looked-at block and its
 * chunk, whether that block may be changed, the player position, the current target, the look key
 * and FPS.
 */
using System;
using System.Text;

using UnityEngine;

using TelnoFen.VoxelEngine.Lookup;
using TelnoFen.MagicCraft.Targeting;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Actors;
using UnityStandardAssets.Utility;

namespace TelnoFen.VoxelEngine
{
    public class VoxelDebug : Singleton
    {
        private VoxelManager voxelManager_;
        private FPSCounter FPSCounter_;
        private MagicCraft.GameStates.VoxelSandbox voxelSandbox_;

        public TargetManager targetManager;
        public bool active;
        public DebugHierarchy debugHierarchy;
        public PlayerController playerController;
        public bool look;
        public VoxelKey LookAtVoxel;
        /// <summary>
        /// Set only by Init, so Update draws nothing until the Update subscription has been made.
        /// </summary>
        private bool ready;


        public VoxelDebug()
        {
            SingletonManager.Get(out voxelManager_);
            SingletonManager.Get(out voxelSandbox_);
            GameObject go = new GameObject("FPSCounter");
            FPSCounter_ = go.AddComponent<FPSCounter>();
            if (CompileConstants.EDITOR)
            {
                active = true;
            }
        }

        public override void Init()
        {
            SingletonManager.Get(out UnityEvent unityEvent);
            unityEvent.Subscribe(UnityEventType.Update, Update);
            ready = true;
        }


        public void Update()
        {
            // Without an assigned debugHierarchy the method does nothing, even when active is
            // true.
            if (debugHierarchy != null)
            {
                if (active && ready)
                {
                    debugHierarchy.gameObject.SetActive(true);
                    DisplayData();
                }
                else
                {
                    debugHierarchy.gameObject.SetActive(false);
                }
            }
        }


        /// <summary>
        /// The text is rebuilt from scratch every frame. Each missing section appends blank lines
        /// instead of its text, so the rows below stay in the same place on screen.
        /// </summary>
        private void DisplayData()
        {
            StringBuilder sb = new StringBuilder();
            VoxelWrap wrap = new VoxelWrap();
            if (voxelManager_ != null && look)
            {
                // LookAtVoxel is only read here and must be set from outside, with look set to
                // true, for the block rows to appear.
                voxelManager_.GetVoxel(wrap, LookAtVoxel);
                if (wrap != null)
                {
                    sb.Append(wrap.ToString());
                    sb.Append("\n");
                    if (wrap.parent != null)
                    {
                        sb.Append(wrap.parent.ToString());
                    }
                    // Asks the sandbox's CurrentIsland whether the looked-at key may be edited.
                    sb.Append("\nCan change: " + voxelSandbox_.CurrentIsland.IsAllowChange(LookAtVoxel));
                    sb.Append("\n");
                }
                else
                {
                    sb.Append("\n\n");
                }
            }
            else
            {
                sb.Append("\n\n");
            }

            if (playerController != null)
            {
                sb.Append(String.Format("Player pos: {0:0.0}x{1:0.0}x{2:0.0}\n", playerController.position.x, playerController.position.y, playerController.position.z));
            }
            else
            {
                sb.Append("\n");
            }

            if (targetManager != null && targetManager.CurrentTarget != null && targetManager.CurrentTarget.TargetTransform != null)
            {
                Vector3 targetPos = targetManager.CurrentTarget.TargetTransform.position;
                sb.Append(String.Format("\nTarget: {0}\npos: {1:0.0}x{2:0.0}x{3:0.0}\n", targetManager.CurrentTarget.TargetTransform.name, targetPos.x, targetPos.y, targetPos.z));
                sb.Append("\n");
            }
            else
            {
                sb.Append("\n\n");
            }

            if (wrap != null)
            {
                sb.Append("Look: ");
                sb.Append(LookAtVoxel.ToString());
            }
            sb.Append("\n");
            if (FPSCounter_ != null)
            {
                // FPS is read from the counter created in the constructor.
                sb.Append(FPSCounter_.FPS);
                sb.Append(" FPS");
            }

            debugHierarchy.Text.text = sb.ToString();
        }
    }
}
