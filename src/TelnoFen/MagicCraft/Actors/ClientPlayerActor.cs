/*
 * Gives a player actor a visible body, an item in its right hand and a skin. AddBody instantiates
 * the player frame under the actor's GameObject and creates a holder under the "hand_R" bone.
 * UpdateHandItem shows items in that holder, and SetSkin loads a skin bundle whose mesh and
 * material are copied onto the frame's renderer. AddBody must run before SetSkin's copy happens
 * and before UpdateHandItem can show anything.
 */
using TelnoFen.Infrastructure;
using TelnoFen.Infrastructure.FileSystem;
using TelnoFen.MagicCraft.Content;
using TelnoFen.Utils.Unity;
using System;
using UnityEngine;

namespace TelnoFen.MagicCraft.Actors
{
    public class ClientPlayerActor : ActorBase
    {
        /// <summary>
        /// Skin id used when SetSkin is given an id missing from ContentMap.Skins.
        /// </summary>
        private const int defaultSkinId_ = 5;
        public PlayerFrameHierarchy playerFrameHierarchy;
        internal bool online;

        protected Animator animator;
        protected Transform body;
        protected GameObject rightHandHolder;
        protected ArtikulItemView handView;

        public ClientPlayerActor(int id) : base(id)
        {
        }

        public Transform AddBody(float yTranslate = 0)
        {
            body = prefabsManager.InstantiateIn<Transform>(PrefabNames.PlayerFrame, this.GameObject.transform);
            playerFrameHierarchy = body.GetComponent<PlayerFrameHierarchy>();
            body.Translate(0f, yTranslate, 0f);

            animator = GameObject.GetComponentInChildren<Animator>();

            Transform rightHand = body.FindChild("hand_R", false);

            // The Euler angles are set before parenting with worldPositionStays false, so the -90°
            // X rotation becomes the holder's rotation relative to the hand bone.
            rightHandHolder = new GameObject("RightHandHolder");
            rightHandHolder.transform.eulerAngles = new Vector3(-90f, 0f, 0f);
            rightHandHolder.transform.SetParent(rightHand, false);

            return body;
        }

        public void UpdateHandItem(ushort artikulId)
        {
            if (handView != null)
            {
                handView.Dispose();
            }

            // An artikulId of 0, an unknown id or a missing holder only disposes the previous
            // item, which leaves the hand empty.
            if(rightHandHolder != null && artikulId!=0 &&
               ContentMap.Artikuls.TryGetValue(artikulId, out ArtikulsEntries artikulsEntries))
            {
                handView = new ArtikulItemView(rightHandHolder.transform, artikulsEntries, 0, 0.4f);
            }
        }

        public override void Dispose()
        {
            if (handView != null)
            {
                handView.Dispose();
            }
            if (rightHandHolder != null)
            {
                UnityEngine.Object.Destroy(rightHandHolder);
            }
            base.Dispose();
        }

        internal override void Build(Vector3 spawnPosition)
        {
            base.Build(spawnPosition);
        }

        internal void SetSkin(int id)
        {
            if (!ContentMap.Skins.TryGetValue(id, out SkinsEntries skin))
            {
                skin = ContentMap.Skins[defaultSkinId_];
            }

            FilesManager filesManager_;
            SingletonManager.Get(out filesManager_);
            var holder= filesManager_.AddLoadBundleTask(skin.GetFullBundlePath());
            // An already loaded bundle is applied at once; otherwise the same handler runs when
            // the file getter raises Completed.
            if (holder.fileGetter.Loaded)
            {
                FileGetter_Completed(holder, skin);
            }
            else { holder.fileGetter.Completed += (s, a) => { FileGetter_Completed(holder, skin); }; }
        }

        private void FileGetter_Completed(FileHolder holder,SkinsEntries skin)
        {
            var body = holder.GetBundle<GameObject>();
            if (body != null)
            {
                var skinBody = UnityEngine.Object.Instantiate(body);
                // The copy runs from the UnityEvent Update subscription and relies on
                // playerFrameHierarchy set by AddBody. It takes the SkinnedMeshRenderer in the
                // skin instance, overwrites the frame renderer's shared mesh and material, then
                // destroys the instance, so only the mesh and material are kept.
                Action update = () =>
                {
                    var skinRenderer = skinBody.GetComponentInChildren<SkinnedMeshRenderer>();
                    playerFrameHierarchy.meshRender.sharedMesh = skinRenderer.sharedMesh;
                    playerFrameHierarchy.meshRender.sharedMaterial = skinRenderer.sharedMaterial;
                    UnityEngine.Object.Destroy(skinBody);
                };
                SingletonManager.Get<UnityEvent>().Subscribe(UnityEventType.Update, update, true);
            }
        }
    }
}
