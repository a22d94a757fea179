/*
 * Drives the local player on each physics step. It reads move input, applies gravity, jumping,
 * flight and voxel collisions through a VoxelRigidBody, bobs the camera and hand with movement,
 * respawns the player below the death height and publishes the pose to PlayerStatus. The
 * constructor reads ClientSettings and hooks up input. SetPlayerGameObject must then be called
 * once to attach the camera, start the head-bob tween, subscribe the update handlers and add the
 * admin buttons.
 */
using DG.Tweening;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.MagicCraft.Targeting;
using TelnoFen.Utils;
using TelnoFen.VoxelEngine;
using TelnoFen.VoxelEngine.MapFile;
using UnityEngine;

namespace TelnoFen.MagicCraft.Actors
{
    public class PlayerController
    {
        /// <summary>
        /// Holds the VoteCounter result; when false, movement, jumping and mouse look stop, and the
        /// bob decays.
        /// </summary>
        private bool enabled = true;

        private float cameraHeight_;
        private float jumpSpeed_;
        private float speed_;

        /// <summary>
        /// When false (no-clip), auto-jump and all height and side collision checks are skipped.
        /// </summary>
        private bool clipping = true;

        private CameraManager cameraManager_;
        private Transform cameraTransform_;
        private Vector3 currentPosition_;
        private InputManager inputManager_;
        private MouseLook mouseLook_;
        private GameObject playerGameObject;
        private VoxelRigidBody rigidBody_;
        private UnityEvent unityEvent_;
        private VoteCounter voteCounter;
        private PlayerStatus playerStatus_;

        public bool CamControlEnabled = true;
        public bool flight;

        /// <summary>
        /// Cleared when a jump starts and set again only by the rigid body's FellOnGround event, so
        /// auto-jump fires at most once per landing.
        /// </summary>
        private bool allowAutoJump = true;
        public HandController handController { get; private set; }
        private bool creative_;

        private Vector3 SpawnPosition
        {
            get
            {
                SlotManager slotManager = SingletonManager.Get<SlotManager>();
                // A slot spawn of exactly Vector3.zero counts as unset and falls back to the
                // parsed ClientSettings value; SpawnRotation follows the same rule.
                return slotManager.playerSpawnPosition == Vector3.zero ?
                    Vector3Utils.Parse(ContentMap.ClientSettings.spawnPosition) :
                    slotManager.playerSpawnPosition;
            }
        }
        
         private Vector3 SpawnRotation
        {
            get
            {
                var slotManager = SingletonManager.Get<SlotManager>();
                return slotManager.playerSpawnRotation == Vector3.zero ?
                    Vector3Utils.Parse(ContentMap.ClientSettings.spawnRotation) :
                    slotManager.playerSpawnRotation;
            }
        }
        
        public Vector3 position { get { return playerGameObject.transform.position; } }
        private float PlayerRespawnHeight;

        /// <summary>
        /// Probe heights above the feet for side collisions: the feet, mid-body and just under the
        /// head. For example, playerHeight 1.8 gives 0, 0.9 and 1.79.
        /// </summary>
        private float height0_;
        private float height1_;
        private float height2_;
        public TargetManager targetManager;

        private Sequence playerHeadSequence;
        /// <summary>
        /// Head-bob phase, tweened between -1 and 1; CameraShakingPower scales it into the camera's
        /// vertical offset.
        /// </summary>
        private float CameraShaking;
        private float CameraShakingPower;
        /// <summary>
        /// The lerp factor per fixed step is 1 - Smoothness, so 0.7 closes 30% of the gap to the
        /// target bob power on each step.
        /// </summary>
        public float Smoothness = 0.7f;

        public PlayerController()
        {
            this.voteCounter = new VoteCounter();
            SingletonManager.Get(out unityEvent_);
            SingletonManager.Get(out this.inputManager_);
            SingletonManager.Get(out this.cameraManager_);
            SingletonManager.Get(out this.playerStatus_);
            this.inputManager_.ButtonPressed += this.HandleButtonPressed;
            SingletonManager.Get(out VoxelDebug voxelDebug);
            voxelDebug.playerController = this;
            this.rigidBody_ = new VoxelRigidBody(
                ContentMap.ClientSettings.gravity,
                ContentMap.ClientSettings.playerMaxFallSpeed,
                ContentMap.ClientSettings.playerHeight,
                ContentMap.ClientSettings.playerRadius);
            this.rigidBody_.checkExtraPoins = true;
            this.rigidBody_.FellOnGround += this.HandleFellOnGround;
            height0_ = 0;
            height1_ = ContentMap.ClientSettings.playerHeight*0.5f;
            height2_ = ContentMap.ClientSettings.playerHeight-0.01f;
            speed_ = ContentMap.ClientSettings.playerMoveSpeed;
            cameraHeight_ = ContentMap.ClientSettings.playerCameraHeight;
            // Launch speed from v = sqrt(2gh), which rises exactly playerJumpHeight under constant
            // gravity; for example, gravity 9.8 and height 1.25 give about 4.95.
            jumpSpeed_ = Mathf.Sqrt(ContentMap.ClientSettings.gravity * ContentMap.ClientSettings.playerJumpHeight * 2);
            creative_ = SingletonManager.Get<GameStates.GameState>().type == GameStates.GameStateType.OfflineSandbox;
            handController= new HandController(cameraManager_, this,creative_);
            PlayerRespawnHeight = ContentMap.VoxelSettings.DeathHeight;
        }

        public void Reset()
        {
            playerGameObject.transform.position = SpawnPosition;
            playerGameObject.transform.localEulerAngles = SpawnRotation;
        }

        private void HandleFellOnGround()
        {
            this.allowAutoJump = true;
        }

        public void SetEnabledPlease(object applicant, bool value)
        {
            // Records this applicant's vote; the enabled state becomes whatever the VoteCounter
            // returns.
            this.enabled = this.voteCounter.SetEnable(applicant, value);
        }

        public void SetPlayerGameObject(GameObject playerGameObject)
        {
            this.playerGameObject = playerGameObject;
            this.cameraTransform_ = this.cameraManager_.PlayerCamera.transform;
            this.cameraTransform_.SetParent(playerGameObject.transform, false);
            // The camera sits cameraHeight above the body origin; flight movement subtracts the
            // same height to get back to the body position.
            this.cameraTransform_.localPosition = new Vector3(0, this.cameraHeight_, 0);

            playerHeadSequence = DOTween.Sequence();
            CameraShaking = -1;
            // A 0.15 s yoyo loop swings the phase from -1 to 1 and back forever, so the camera
            // bobs by ±CameraShakingPower around its height; with zero power there is no bob.
            playerHeadSequence.Insert(0,DOTween.To(() => CameraShaking, p =>
            {
                CameraShaking = p;
                cameraTransform_.localPosition = new Vector3(0, this.cameraHeight_+ CameraShaking* CameraShakingPower, 0);

            }, 1,0.15f).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Yoyo);
            playerGameObject.transform.position = SpawnPosition;
            playerGameObject.transform.localEulerAngles = SpawnRotation;

            unityEvent_.Subscribe(UnityEventType.FixedUpdate, UnityFixedUpdate);
            unityEvent_.Subscribe(UnityEventType.Update, UnityUpdate);
            mouseLook_ = new MouseLook(playerGameObject.transform, cameraTransform_);
            AddUi();
        }

        private void AddUi()
        {
            SingletonManager.Get(out SideMenuManager sideMenuManager);
            
            var slotManager = SingletonManager.Get<SlotManager>();
            // The flight, no-clip and map save buttons, on F, N and M, exist only for admins or in
            // the offline sandbox.
            if (slotManager.isAdmin|| creative_)
            {
                sideMenuManager.AddLeftButton(Localisations.Get("UI_LeftSideMenu_Flight"), KeyCode.F, delegate
                {
                    flight = !flight;
                });
                sideMenuManager.AddLeftButton(Localisations.Get("UI_LeftSideMenu_NoClip"), KeyCode.N, delegate
                {
                    clipping = !clipping;
                });
                sideMenuManager.AddLeftButton(Localisations.Get("UI_LeftSideMenu_SaveMap"), KeyCode.M, VoxelMapFile.SaveCurrentMap);
            }
        }

        private void CheckSideCollisions(float yoffset, ref Vector3 newPosition_)
        {
            // Shifts the probe up by yoffset so the rigid body tests the sides at that height,
            // then shifts it back, keeping any change the check made.
            newPosition_.y += yoffset;
            this.rigidBody_.CheckSideCollisions(ref newPosition_);
            newPosition_.y -= yoffset;
        }

        private void HandleButtonPressed(object sender, InputEventArgs e)
        {
            if (this.enabled)
            {
                if (this.rigidBody_.Grounded && e.keyCode == KeyCode.Space)
                {
                    // A manual jump also blocks auto-jump until the next landing.
                    this.rigidBody_.AddUpForce(jumpSpeed_);
                    this.allowAutoJump = false;
                }
                if (e.keyCode == KeyCode.R)
                {
                    this.playerGameObject.transform.position = SpawnPosition + (Vector3.up * 50);
                }

            }
        }

        private void UnityFixedUpdate()
        {
            if (this.enabled)
            {
                this.currentPosition_ = this.playerGameObject.transform.position;
                Vector2 playerInputDir = this.inputManager_.GetMove();
                Vector3 loacalMove_ = new Vector3(playerInputDir.x, 0, playerInputDir.y);
                // Input is scaled to a distance per step: for example, playerMoveSpeed 5 and
                // fixedDeltaTime 0.02 give 0.1 units at full input.
                Vector3 localVelocity_ = loacalMove_ * this.speed_ * Time.fixedDeltaTime;

                Vector3 newPosition_;

                if (this.flight)
                {
                    if (this.inputManager_.Space)
                    {
                        localVelocity_.y += this.speed_ * Time.fixedDeltaTime;
                    }
                    // Flight moves twice as fast, or four times with Shift, so 0.1 becomes 0.2 or
                    // 0.4 per step.
                    localVelocity_ *= 2;
                    if (inputManager_.Shift) localVelocity_ *= 2;
                    // Using the camera transform makes flight follow the view's pitch. The result
                    // is a camera-space point, so cameraHeight is taken off to get the body
                    // position.
                    newPosition_ = this.cameraTransform_.TransformPoint(localVelocity_);
                    newPosition_.y -= this.cameraHeight_;
                }
                else
                {
                    this.rigidBody_.CheckGrounded(this.currentPosition_);
                    // Walking moves in the body's own frame, ignoring camera pitch, and takes the
                    // vertical step from the rigid body's fall speed after the ground check.
                    localVelocity_.y = this.rigidBody_.FallSpeed * Time.fixedDeltaTime;
                    newPosition_ = this.playerGameObject.transform.TransformPoint(localVelocity_);
                }

      
                if (this.clipping)
                {
                    // Auto-jump probes a point one input step ahead. If that point is blocked at
                    // the feet but free at head height, the obstacle is low enough to jump over.
                    if (this.allowAutoJump && this.rigidBody_.Grounded && localVelocity_ != Vector3.zero)
                    {
                        Vector3 upPosition_ = this.playerGameObject.transform.TransformPoint(loacalMove_);
                        bool topCollision_ = this.rigidBody_.CheckCollision(upPosition_);
                        upPosition_.y += height2_;
                        bool headCollision_ = this.rigidBody_.CheckCollision(upPosition_);

                        if (topCollision_ && !headCollision_)
                        {
                            this.rigidBody_.AddUpForce(this.jumpSpeed_);
                            this.allowAutoJump = false;
                        }
                    }
                    // Height collisions are resolved before the side checks at the three probe
                    // heights, so the side checks use the corrected vertical position.
                    this.rigidBody_.CheckHeightCollisions(ref newPosition_);

                    this.CheckSideCollisions(height0_, ref newPosition_);
                    this.CheckSideCollisions(height1_, ref newPosition_);
                    this.CheckSideCollisions(height2_, ref newPosition_);
                }
                this.rigidBody_.CheckShapeTrigger(this.currentPosition_);
                // Bob strength follows the distance actually moved this step after collisions: 0.2
                // of it for the camera and 0.15 for the hand, eased by Smoothness.
                var pushDistance = Vector3.Distance(newPosition_, playerGameObject.transform.position);
                
                CameraShakingPower = Mathf.Lerp(CameraShakingPower, pushDistance * 0.2f,1-Smoothness);
                handController.HandShakingPower= Mathf.Lerp(handController.HandShakingPower, pushDistance * 0.15f, 1 - Smoothness);

                this.playerGameObject.transform.position = newPosition_;



                if (playerGameObject.transform.position.y < PlayerRespawnHeight)
                {

                    // Falling below DeathHeight respawns the player near the spawn point with a
                    // random offset inside a unit sphere, clears velocity and gives a small upward
                    // push.
                    this.playerGameObject.transform.position = SpawnPosition+Random.insideUnitSphere;
                    playerGameObject.transform.localEulerAngles = SpawnRotation;
                    this.rigidBody_.DropVelocity();
                    this.rigidBody_.AddUpForce(10);
                }
            }
            else
            {
                // While disabled, both bob powers ease back toward zero.
                CameraShakingPower = Mathf.Lerp(CameraShakingPower, 0, 1 - Smoothness);
                handController.HandShakingPower = Mathf.Lerp(handController.HandShakingPower, 0, 1 - Smoothness);
            }


            // The pose is published on every fixed step, even while disabled.
            this.playerStatus_.position = this.playerGameObject.transform.position;
            this.playerStatus_.rotation = this.playerGameObject.transform.localEulerAngles;
        }

        private void UnityUpdate()
        {
            if (this.enabled)
            {
                if (this.CamControlEnabled)
                {
                    // Mouse look runs every frame, but only while enabled and while
                    // CamControlEnabled is set.
                    this.mouseLook_.Update();
                }
            }
        }
    }
}
