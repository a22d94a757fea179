/*
 * Turns pointer clicks into targeting and attacks on other players. A click whose ray meets a
 * player makes it the current target (highlighted, ActorTargetClicked); a combat click on a valid
 * target swings the hand and raises TargetAttacked; TargetManager reports a target that went out
 * of range through HandleTargetLost. Without a TargetManager (islands without other players)
 * clicks are left to the other handlers.
 */
using System;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Targeting;
using UnityEngine;

namespace TelnoFen.MagicCraft.Actors
{
    public class ActorsInteraction
    {
        private readonly PlayerManager playerManager_;
        private readonly TargetManager targetManager_;
        private readonly CameraManager cameraManager_;

        public event EventHandler<ActorEventArgs> ActorTargetClicked;
        public event EventHandler<ActorEventArgs> ActorTargetLost;
        public event EventHandler<ActorEventArgs> TargetAttacked;

        public ActorsInteraction()
        {
            SingletonManager.TryGet(out playerManager_);
            SingletonManager.Get(out cameraManager_);
            if (playerManager_ != null)
                targetManager_ = playerManager_.TargetManager;
            if (targetManager_ != null)
                targetManager_.actorsInteraction = this;
        }

        public void HandleClick(object sender, InputEventArgs args)
        {
            if (targetManager_ == null || cameraManager_.PlayerCamera == null)
                return;

            Target target = targetManager_.GetTargetByRayCast(cameraManager_.PlayerCamera.ScreenPointToRay(args.pointerPosition));
            if (target == null)
                return;

            targetManager_.CurrentTarget = target;
            playerManager_.UpdateTarget(target.TargetActor.UserId);
            args.used = true;
            if (ActorTargetClicked != null)
                ActorTargetClicked(this, new ActorEventArgs(target.TargetActor));
        }

        public void HandleClickCombat(object sender, InputEventArgs args)
        {
            if (targetManager_ == null || !targetManager_.ValidateAttack())
                return;

            playerManager_.PlayerController.handController.SingleHit();
            args.used = true;
            if (TargetAttacked != null)
                TargetAttacked(this, new ActorEventArgs(targetManager_.CurrentTarget.TargetActor));
        }

        public void HandleTargetLost(ActorBase player, ActorBase target)
        {
            playerManager_.UpdateTarget();
            if (ActorTargetLost != null)
                ActorTargetLost(this, new ActorEventArgs(target));
        }
    }
}
