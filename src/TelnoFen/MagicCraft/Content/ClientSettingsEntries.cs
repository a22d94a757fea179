/*
 * Holds the single client_settings record that ContentMap.FillSettings produces, not a keyed table
 * row, so it sets neither intKey nor stringKey. Each field reads the key with its own name, casing
 * included, through TryGetInt, TryGetFloat or TryGetString chosen by the field's type.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class ClientSettingsEntries : ContentItem
    {
        public int backpackCraftSize;
        public int backpackSize;
        /// <summary>
        /// Read with TryGetFloat; the capitalised keys CloudsHeight, InteractionDistance and
        /// RateURL must keep this exact casing in the data.
        /// </summary>
        public float CloudsHeight;
        /// <summary>
        /// The zip names for the common land and the private island are kept as plain strings; no
        /// path is built from them here.
        /// </summary>
        public string commonslandZip;
        public float dayLength;
        public int dayShift;
        public int errorBlock;
        public int errorTexture;
        /// <summary>
        /// Kept as the raw string from the data; no parsing into a color happens in this class.
        /// </summary>
        public string fogColor;
        public int fogLinearEnd;
        public int fogLinearStart;
        public float gravity;
        public float InteractionDistance;
        public float interactionMeleeCombatDistance;
        /// <summary>
        /// Sizes such as panelSize, storageSize and the craft grid sizes are whole numbers read
        /// with TryGetInt.
        /// </summary>
        public int panelSize;
        public int pingTimeInterval;
        public float playerCameraHeight;
        /// <summary>
        /// Fall speeds are read as ints, while height, radius, jump height and move speed are
        /// floats.
        /// </summary>
        public int playerFallSpeed;
        public float playerHeight;
        public float playerJumpHeight;
        public int playerMaxFallSpeed;
        public float playerMoveSpeed;
        public float playerRadius;
        public string privateIslandZip;
        public string RateURL;
        public string serverUnityVersion;
        /// <summary>
        /// Spawn position and rotation stay raw strings; this class does not turn them into
        /// vectors.
        /// </summary>
        public string spawnPosition;
        public string spawnRotation;
        public int storageSize;
        /// <summary>
        /// Target distances are read as ints, unlike the float interaction distances above.
        /// </summary>
        public int targetDistanceMax;
        public int targetDistanceMin;
        public int timeToSaveInterval;
        /// <summary>
        /// The visibility range pair and the fog start and end pair are each read as ints.
        /// </summary>
        public int visibilityDistanceMax;
        public int visibilityDistanceStart;
        /// <summary>
        /// Both atlas bundle names are loaded on every platform; this class does not pick between
        /// them.
        /// </summary>
        public string voxelAtlasBundle;
        public string voxelAtlasBundleAndroid;
        public int workbenchCraftSize;


        /// <summary>
        /// Assignments follow the keys in alphabetical order, ignoring case, and each reads a
        /// separate key.
        /// </summary>
        public override void Deserialize()
        {

            base.Deserialize();

            backpackCraftSize = TryGetInt("backpackCraftSize");
            backpackSize = TryGetInt("backpackSize");
            CloudsHeight = TryGetFloat("CloudsHeight");
            commonslandZip = TryGetString("commonslandZip");
            dayLength = TryGetFloat("dayLength");
            dayShift = TryGetInt("dayShift");
            errorBlock = TryGetInt("errorBlock");
            errorTexture = TryGetInt("errorTexture");
            fogColor = TryGetString("fogColor");
            fogLinearEnd = TryGetInt("fogLinearEnd");
            fogLinearStart = TryGetInt("fogLinearStart");
            gravity = TryGetFloat("gravity");
            InteractionDistance = TryGetFloat("InteractionDistance");
            interactionMeleeCombatDistance = TryGetFloat("interactionMeleeCombatDistance");
            panelSize = TryGetInt("panelSize");
            pingTimeInterval = TryGetInt("pingTimeInterval");
            playerCameraHeight = TryGetFloat("playerCameraHeight");
            playerFallSpeed = TryGetInt("playerFallSpeed");
            playerHeight = TryGetFloat("playerHeight");
            playerJumpHeight = TryGetFloat("playerJumpHeight");
            playerMaxFallSpeed = TryGetInt("playerMaxFallSpeed");
            playerMoveSpeed = TryGetFloat("playerMoveSpeed");
            playerRadius = TryGetFloat("playerRadius");
            privateIslandZip = TryGetString("privateIslandZip");
            RateURL = TryGetString("RateURL");
            serverUnityVersion = TryGetString("serverUnityVersion");
            spawnPosition = TryGetString("spawnPosition");
            spawnRotation = TryGetString("spawnRotation");
            storageSize = TryGetInt("storageSize");
            targetDistanceMax = TryGetInt("targetDistanceMax");
            targetDistanceMin = TryGetInt("targetDistanceMin");
            timeToSaveInterval = TryGetInt("timeToSaveInterval");
            visibilityDistanceMax = TryGetInt("visibilityDistanceMax");
            visibilityDistanceStart = TryGetInt("visibilityDistanceStart");
            voxelAtlasBundle = TryGetString("voxelAtlasBundle");
            voxelAtlasBundleAndroid = TryGetString("voxelAtlasBundleAndroid");
            workbenchCraftSize = TryGetInt("workbenchCraftSize");

            base.Deserialize(); 
        }
    }
}
