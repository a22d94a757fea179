/*
 * Creates the game's cameras during singleton initialization and decides whether they render. When
 * a PlayerManager singleton exists, it instantiates the player camera from a loaded prefab holder,
 * adds a weapon camera as its child, and registers the pair with PermanentUnityObjects. A black
 * background camera is always created beneath them. Visibility requests pass through a VoteCounter
 * whose result switches both player and weapon cameras together, and stopping the thread votes
 * them off. The far clip distance is set only after data loads, because it depends on client
 * settings.
 */
using System.Linq;
using TelnoFen.Utils;
using UnityEngine;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.Content;
using System;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;

namespace TelnoFen.Infrastructure {
    public class CameraManager : Singleton {

        private GameObject backgroundCameraGameObject_;

        private PermanentUnityObjects permanentUnityObjects_;

        public Camera PlayerCamera {
            get;
            private set;
        }

        public Camera WeaponCamera {
            get;
            private set;
        }

        private VoteCounter voteCounter;

        private GameObject cameraGameObject_;

        public override void Init() {
            SingletonManager.Get(out permanentUnityObjects_);

            // Player and weapon cameras exist only when a PlayerManager is registered, so every
            // later use of PlayerCamera or WeaponCamera must allow for null.
            if(SingletonManager.Contains<PlayerManager>()) {
                PrefabsManager prefabsManager = SingletonManager.Get<PrefabsManager>();
                prefabsManager.Load(CompileConstants.MOBILE ? PrefabHolders.Mobile : PrefabHolders.Cameras);
                cameraGameObject_ = prefabsManager.Instantiate(PrefabNames.DefaultCamera, "_cm_");
                PlayerCamera = cameraGameObject_.GetComponent<Camera>();

                PlayerCamera.clearFlags = CameraClearFlags.Skybox;
                PlayerCamera.cullingMask = 2147483103;
                PlayerCamera.fieldOfView = 75;
                PlayerCamera.depth = 1;

                GameObject weaponCameraGo = new GameObject("weapon camera");
                WeaponCamera = weaponCameraGo.AddComponent<Camera>();
                // Clearing only depth lets this camera draw on top of the player camera's image,
                // and depth 2 makes it render after the player camera's depth 1.
                WeaponCamera.clearFlags = CameraClearFlags.Depth;
                WeaponCamera.cullingMask = (int)UnityLayerFlags.HandEnviroment;
                WeaponCamera.depth = 2;
                WeaponCamera.nearClipPlane = 0.1f;
                WeaponCamera.farClipPlane = 10f;
                // Parenting with zero local offset and identity rotation makes the weapon camera
                // follow the player camera's pose exactly.
                weaponCameraGo.transform.SetParent(cameraGameObject_.transform);
                weaponCameraGo.transform.localPosition = Vector3.zero;
                weaponCameraGo.transform.localRotation = Quaternion.identity;

                // Only the root is registered, and the weapon camera goes with it as a child.
                permanentUnityObjects_.Add(cameraGameObject_);
            }
            
            backgroundCameraGameObject_ = new GameObject("background camera");
            Camera backgroundCamera = backgroundCameraGameObject_.AddComponent<Camera>();
            backgroundCamera.backgroundColor = Color.black;
            backgroundCamera.cullingMask = 0;
            backgroundCamera.clearFlags = CameraClearFlags.SolidColor;
            // At depth -500 it renders before every other camera, and with an empty culling mask
            // it only clears the screen to black, so the frame stays black when the player camera
            // is disabled.
            backgroundCamera.depth = -500;
            permanentUnityObjects_.Add(backgroundCameraGameObject_);

            voteCounter = new VoteCounter();
            voteCounter.mainAnchor = false;
        }

        public override void OnThreadStop() {
            SetVisiblePlease(this, false);
        }

        public override void OnDataLoaded() {
            if(PlayerCamera != null) {
                PlayerCamera.nearClipPlane = 0.03f;
                // Dividing by sin 45° stretches the distance by about 1.414, so a
                // visibilityDistanceMax of 100 gives a far plane of about 141.4.
                PlayerCamera.farClipPlane = ContentMap.ClientSettings.visibilityDistanceMax / Mathf.Sin(Mathf.Deg2Rad * 45); // don't touch it
            }
            
        }

        public void SetVisiblePlease(object applicant, bool visible) {
            // The counter merges this applicant's vote with the others, and its combined result
            // drives both cameras.
            Toggle(voteCounter.SetEnable(applicant, visible));
        }

        private void Toggle(bool enabled) {
            if(PlayerCamera != null) {
                PlayerCamera.enabled = enabled;
            }
            if(WeaponCamera != null) {
                WeaponCamera.enabled = enabled;
            }
        }

        /// <summary>
        /// Assumes PlayerCamera exists. Points behind the camera are rejected first, then the
        /// viewport x and y must fall within 0 to 1. For example, (0.5, 0.5, 10) returns true and
        /// (1.2, 0.5, 10) returns false.
        /// </summary>
        public bool CanSeePoint(Vector3 point) {
            var viewportPoint = PlayerCamera.WorldToViewportPoint(point);
            if(viewportPoint.z <= 0) {
                return false; // this point is **definitely not** on the screen
            }

            var bounds = new Rect(0f, 0f, 1f, 1f);
            return bounds.Contains(viewportPoint);
        }

        public override void Dispose() {
            if(PlayerCamera != null) {
                // Destroying the player camera object also destroys the weapon camera, which is
                // its child.
                UnityEngine.Object.Destroy(PlayerCamera.gameObject);
            }
            UnityEngine.Object.Destroy(backgroundCameraGameObject_);
            
        }

        internal void ToggleSSAO(bool useSSAO)
        {
            if (cameraGameObject_!=null)
            {
                // The search includes the camera object itself as well as its children.
                var ssao = cameraGameObject_.GetComponentInChildren<ScreenSpaceAmbientOcclusion>();
                if (ssao!=null)
                {
                    ssao.enabled = useSSAO;
                }
            }
        }
    }
}
