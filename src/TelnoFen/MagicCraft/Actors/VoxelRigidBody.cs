/*
 * The player's body in the voxel world: an upright box of the given height whose footprint
 * reaches radius from its centre, standing at its feet position. A voxel blocks it when it is not
 * empty and not transparent (torches and plants let it through). Gravity pulls the vertical speed
 * down to the maximum fall speed while nothing is underfoot; landing stops the fall and raises
 * FellOnGround. The checks work on the position the controller is about to take: height checks
 * put the feet on a floor the body has moved down into (falling or flying) or the head under a
 * ceiling it has moved up into; side checks push the body out of walls one axis at a time.
 * CheckShapeTrigger hands the body's middle to the island objects, which report entering and
 * leaving them.
 */
using System;
using TelnoFen.MagicCraft.GameStates;
using TelnoFen.VoxelEngine;
using UnityEngine;

namespace TelnoFen.MagicCraft.Actors
{
    public class VoxelRigidBody
    {
        /// <summary>
        /// How far below the feet the ground is looked for, and the gap kept to walls and ceilings.
        /// </summary>
        private const float skin_ = 0.01f;

        private readonly float gravity_;
        private readonly float maxFallSpeed_;
        private readonly float height_;
        private readonly float radius_;
        private readonly VoxelManager voxelManager_;
        private readonly VoxelWrap wrap_ = new VoxelWrap();

        /// <summary>
        /// Also tests the four corners of the footprint, not only its centre, for floors and
        /// ceilings, so the body can stand on the edge of a block.
        /// </summary>
        public bool checkExtraPoins;

        /// <summary>
        /// The feet's height that the last height check left, so that a vertical move that is not
        /// the fall speed's (flight follows the camera's pitch) is known too.
        /// </summary>
        private float lastY_;

        public event Action FellOnGround;

        public VoxelRigidBody(float gravity, float maxFallSpeed, float height, float radius)
        {
            gravity_ = gravity;
            maxFallSpeed_ = maxFallSpeed;
            height_ = height;
            radius_ = radius;
            SingletonManager.Get(out voxelManager_);
        }

        public bool Grounded { get; private set; }

        /// <summary>
        /// Vertical speed, negative while falling.
        /// </summary>
        public float FallSpeed { get; private set; }

        public void CheckGrounded(Vector3 position)
        {
            if (FallSpeed <= 0 && IsSolidLevel(position, position.y - skin_))
            {
                FallSpeed = 0;
                if (!Grounded)
                {
                    Grounded = true;
                    if (FellOnGround != null)
                        FellOnGround();
                }
                return;
            }

            Grounded = false;
            FallSpeed = Mathf.Max(FallSpeed - gravity_ * Time.fixedDeltaTime, -maxFallSpeed_);
        }

        public bool CheckCollision(Vector3 point)
        {
            return IsSolid(point.x, point.y, point.z);
        }

        public void CheckHeightCollisions(ref Vector3 position)
        {
            // Only a block entered within this step's vertical move (the fall speed's, or the move
            // since the last check) counts; a block beside the feet is a wall, left to the side
            // checks.
            float move = position.y - lastY_;
            float step = Mathf.Max(Mathf.Abs(FallSpeed * Time.fixedDeltaTime), Mathf.Abs(move)) + skin_;
            if (move < 0 || (move == 0 && FallSpeed <= 0))
            {
                float floor = Mathf.Floor(position.y) + 1;
                if (floor - position.y <= step && IsSolidLevel(position, position.y))
                {
                    position.y = floor;
                    FallSpeed = 0;
                }
            }
            else
            {
                float head = position.y + height_;
                if (head - Mathf.Floor(head) <= step && IsSolidLevel(position, head))
                {
                    position.y = Mathf.Floor(head) - height_ - skin_;
                    FallSpeed = 0;
                }
            }
            lastY_ = position.y;
        }

        public void CheckSideCollisions(ref Vector3 position)
        {
            if (IsSolid(position.x + radius_, position.y, position.z))
                position.x = Mathf.Floor(position.x + radius_) - radius_ - skin_;
            else if (IsSolid(position.x - radius_, position.y, position.z))
                position.x = Mathf.Floor(position.x - radius_) + 1 + radius_ + skin_;

            if (IsSolid(position.x, position.y, position.z + radius_))
                position.z = Mathf.Floor(position.z + radius_) - radius_ - skin_;
            else if (IsSolid(position.x, position.y, position.z - radius_))
                position.z = Mathf.Floor(position.z - radius_) + 1 + radius_ + skin_;
        }

        public void CheckShapeTrigger(Vector3 position)
        {
            VoxelSandbox voxelSandbox;
            if (SingletonManager.TryGet(out voxelSandbox) && voxelSandbox.ShapeInteraction != null)
                voxelSandbox.ShapeInteraction.CheckTrigger(position + Vector3.up * (height_ * 0.5f));
        }

        public void AddUpForce(float speed)
        {
            FallSpeed += speed;
            Grounded = false;
        }

        public void DropVelocity()
        {
            FallSpeed = 0;
        }

        /// <summary>
        /// The footprint at height y: its centre and, with checkExtraPoins, its corners.
        /// </summary>
        private bool IsSolidLevel(Vector3 position, float y)
        {
            if (IsSolid(position.x, y, position.z))
                return true;
            if (!checkExtraPoins)
                return false;
            return IsSolid(position.x + radius_, y, position.z + radius_)
                || IsSolid(position.x + radius_, y, position.z - radius_)
                || IsSolid(position.x - radius_, y, position.z + radius_)
                || IsSolid(position.x - radius_, y, position.z - radius_);
        }

        private bool IsSolid(float x, float y, float z)
        {
            voxelManager_.GetVoxel(wrap_, new VoxelKey(new Vector3(x, y, z)));
            ushort value = wrap_.Value;
            if (value == 0)
                return false;
            VoxelData data;
            voxelManager_.Settings.GetVoxelData(value, out data);
            return !data.transparent;
        }
    }
}
