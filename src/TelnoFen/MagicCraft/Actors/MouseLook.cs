/*
 * First-person look: the rotate input turns the body around the vertical axis and tilts the
 * camera up and down, the tilt kept between straight down and straight up. Update runs once a
 * frame while the player controller allows camera control.
 */
using TelnoFen.Infrastructure;
using UnityEngine;

namespace TelnoFen.MagicCraft.Actors
{
    public class MouseLook
    {
        private const float sensitivity_ = 2f;
        private const float maxPitch_ = 90f;

        private readonly Transform body_;
        private readonly Transform camera_;
        private readonly InputManager inputManager_;
        private float pitch_;

        public MouseLook(Transform body, Transform camera)
        {
            body_ = body;
            camera_ = camera;
            SingletonManager.Get(out inputManager_);
        }

        public void Update()
        {
            Vector2 rotate = inputManager_.GetRotate() * sensitivity_;
            body_.Rotate(0f, rotate.x, 0f);
            pitch_ = Mathf.Clamp(pitch_ - rotate.y, -maxPitch_, maxPitch_);
            camera_.localEulerAngles = new Vector3(pitch_, 0f, 0f);
        }
    }
}
