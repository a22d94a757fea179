/*
 * Builds and owns the NGUI interface root and the helpers that put things on it. Init fetches the
 * prefab and camera services, loads the NGUI prefab holders, instantiates the UI root and adds the
 * version label and, on mobile, the controller sprite. Later calls attach nicknames, pop-ups, the
 * target panel and icon sprites to that root. The icons atlas comes from a separately loaded asset
 * bundle, and travel to another island goes through the optional PVP instances service.
 */
using System;
using UnityEngine;
using TelnoFen.MagicCraft;
using TelnoFen.Infrastructure.FileSystem;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Managers;

namespace TelnoFen.Infrastructure {
    public class NGUIManager : Singleton {
        public FileHolder iconsAtlasFileHolder;

        private NGUIAtlasHolder iconsAtlas_;
        private PrefabsManager prefabsManager_;
        private CameraManager cameraManager_;
        private PVPInstancesManager pvpInstancesManager_;

        public UIPopupMessageBox UIPopUp;

        public TargetHierarchy targetHierarchy;

        #region Принадлежность
        public UIAtlas Atlas { 
            get { return iconsAtlas_.Prefab; }
        }
                
        public Font defaultFont { get; private set; }
        #endregion

        #region Init-Destroy
        public UIRootHierarchy UiRoot { get; private set; }

        /// <summary>
        /// Destroying the root also destroys everything instantiated under it, such as the version
        /// label and nicknames.
        /// </summary>
        public override void Dispose() {
            if(UiRoot != null)
                GameObject.Destroy(UiRoot.gameObject);
        }
        
        /// <summary>
        /// Needs the bundle in iconsAtlasFileHolder to be loaded; until this runs, SetIconSprite
        /// leaves sprites untouched.
        /// </summary>
        public void FillIconsAtlas() {
            iconsAtlas_ = new NGUIAtlasHolder {
                Prefab = iconsAtlasFileHolder.loadedAssetBundle.LoadAsset<GameObject>("atlasicons.prefab").GetComponent<UIAtlas>(),
                Tex = iconsAtlasFileHolder.loadedAssetBundle.LoadAsset<Texture2D>("atlasicons.png"),
                Mat = iconsAtlasFileHolder.loadedAssetBundle.LoadAsset<Material>("atlasicons.mat")
            };            
        }

        public override void Init() {
            SingletonManager.Get(out prefabsManager_);
            SingletonManager.Get(out cameraManager_);

            // This service is optional; without it the target panel's travel button does nothing.
            SingletonManager.TryGet(out pvpInstancesManager_);

            prefabsManager_.Load(PrefabHolders.NGuiPrefabsHolder);
            prefabsManager_.Load(PrefabHolders.NGuiBasePrefabsHolder);
            prefabsManager_.Load(PrefabHolders.NGuiPrimitive);
            UiRoot = prefabsManager_.Instantiate<UIRootHierarchy>(PrefabNames.UIRoot);
            defaultFont = Resources.Load<Font>("JustSquareLTStd-CyrDemi");            

            // Both helpers parent their objects to containers of UiRoot, so they must run after it
            // is created.
            AddVersionLabel();
            AddControlSprite();
        }

        private void AddVersionLabel() {
            GameObject go = new GameObject("Version label");
            UILabel label = go.AddComponent<UILabel>();
            go.transform.SetParent(UiRoot.BottomLeftContainer.transform, false);
            go.layer = (int)UnityLayers.UI;
            label.alignment = NGUIText.Alignment.Left;
            label.pivot = UIWidget.Pivot.BottomLeft;
            label.trueTypeFont = defaultFont;
            // The server name goes on the first line and the version on the second.
            label.text = 
                string.Format("{1}\n{0}", DataStorage.version, ServerConfig.serverName);
            // Maximum depth keeps the label drawn over the other widgets in its panel.
            label.depth = int.MaxValue;
            // Relative factors of zero tie every edge to the container's left and bottom edges,
            // giving a box from 5 to 200 across and 5 to 60 up.
            label.SetAnchor(UiRoot.BottomLeftContainer.gameObject, 0.0f, 5, 0.0f, 5, 0.0f, 200, 0.0f, 60);
        }
        #endregion

        #region Controll Sprite
        public UISprite ControllerSprite { get; private set; }
        private void AddControlSprite() {
            if (CompileConstants.MOBILE) { 
                ControllerSprite = prefabsManager_.InstantiateNGUIIn<UISprite>
                    (PrefabNamesNGUI.UILeftController, UiRoot.BottomLeftContainer.gameObject);

                ControllerSprite.transform.localPosition =
                    new Vector3(0.0F, -8.0F, 0);

                // The sprite starts fully transparent until SetControlSpriteAlpha raises it.
                SetControlSpriteAlpha(0);                
            }
        }
        public void SetControlSpriteAlpha() {
            SetControlSpriteAlpha(1);
        }
        /// <summary>
        /// Only the alpha channel changes, so the sprite keeps its tint; on non-mobile builds there
        /// is no sprite and this does nothing.
        /// </summary>
        public void SetControlSpriteAlpha(float alpha) {
            if (ControllerSprite != null) {
                Color currentColor = ControllerSprite.color;
                currentColor.a = alpha;
                ControllerSprite.color = currentColor;
            }
        }
        #endregion

        #region Nickname
        public NicknameHierarchy SetNickname(string text, Transform target) {
            NicknameHierarchy nickName = prefabsManager_.
                InstantiateNGUIIn<NicknameHierarchy>
                    (PrefabNamesNGUI.UINicknameText, UiRoot.gameObject);

            // Without a target the follow component is switched off and the label stays where it
            // was created; otherwise it tracks the target by mapping from the player camera to the
            // UI camera.
            if (target == null) {
                nickName.followTarget.enabled = false;
            } else {
                nickName.followTarget.uiCamera = UiRoot.UICamera;
                nickName.followTarget.gameCamera = cameraManager_.PlayerCamera;
                nickName.followTarget.target = target;
            }

            nickName.label.text = text;
            return nickName;
        }
        #endregion

        #region Popup Message
        /// <summary>
        /// The default colour is new Color(), with all channels zero; messages are dropped when no
        /// pop-up box is assigned.
        /// </summary>
        public void SetPopUpMessage(string text, Color color = new Color())
        {
            if (UIPopUp != null)
            {
                UIPopUp.AddMessage(text, color);
            }
        }
        #endregion

        #region Target
        public void SetTarget(string name, string persId)
        {
            if(targetHierarchy == null)
            {
                return;
            }

            targetHierarchy.gameObject.SetActive(true);
            targetHierarchy.nameLabel.text = string.Format("{0}: {1}", Localisations.Get("UI_Target"), name);
            // The chosen player's name and id go into shared static storage, so a later target
            // replaces them.
            DataStorage.otherPlayerName = name;
            DataStorage.otherPlayerId = persId;
            // Set replaces any earlier handler on the button, so targeting again does not stack
            // callbacks.
            EventDelegate.Set(targetHierarchy.goToIslandButton.onClick, GoToOtherPlayerIsland);
        }

        public void RemoveTarget()
        {
            if(targetHierarchy == null)
            {
                return;
            }

            // Only hides the panel; the stored player name and id remain, but travel is blocked
            // because the panel is inactive.
            targetHierarchy.nameLabel.text = string.Empty;
            targetHierarchy.gameObject.SetActive(false);
        }

        public void GoToOtherPlayerIsland()
        {
            if(pvpInstancesManager_ != null &&
                targetHierarchy != null && targetHierarchy.gameObject.activeInHierarchy)
            {
                pvpInstancesManager_.GoToOtherPlayerIsland();
            }
        }
        #endregion

        #region IUIManager
        public void SetIconSprite(UISprite spriteInstance, string spriteId) {
            if (spriteInstance != null && iconsAtlas_!=null) {
                spriteInstance.atlas = iconsAtlas_.Prefab;

                // Sprite ids missing from the atlas fall back to the configured error texture's
                // name, and MakePixelPerfect then sizes the widget to that sprite.
                spriteInstance.spriteName = iconsAtlas_.Prefab.GetSprite(spriteId) != null ? spriteId : ContentMap.ClientSettings.errorTexture.ToString();
                spriteInstance.MakePixelPerfect();
            }
        }
        #endregion
    }
}
