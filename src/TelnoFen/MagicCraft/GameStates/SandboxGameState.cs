/*
 * A map-editing state. Once data loads, it shows one button for each file in the SourceMaps folder
 * beside the project and starts a flying player. Picking a file removes the list and loads that
 * file as an island synchronously, with creative interaction. It then queues the sandbox start and
 * the slot setup in that order. Save writes a timestamped snapshot into SavedMaps with two
 * serializers that share one path.
 */
using System;
using System.IO;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Logic;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.Network.Client;
using TelnoFen.VoxelEngine;
using TelnoFen.VoxelEngine.MapFile;
using TelnoFen.VoxelEngine.MapFile.OldFormat;
using UnityEngine;

namespace TelnoFen.MagicCraft.GameStates
{
    public class SandboxGameState : GameState
    {
        private ClientServerManager clientServerManager_;
        private VoxelSandbox voxelSandbox_;
        private NGUIManager nguiManager_;
        private PrefabsManager prefabsManager_;
        private QueueManager queueManager_;
        private PlayerManager playerManager_;
        private VoxelEnviroment voxelEnviroment_;
        private UIGrid gird_;

        public SandboxGameState()
        {
        }

        /// <summary>
        /// Empty, because every singleton it uses is fetched in OnDataLoaded.
        /// </summary>
        public override void Init()
        {
        }

        public override void OnDataLoaded()
        {
            SingletonManager.Get(out nguiManager_);
            SingletonManager.Get(out prefabsManager_);
            SingletonManager.Get(out queueManager_);
            SingletonManager.Get(out playerManager_);
            SingletonManager.Get(out voxelSandbox_);
            SingletonManager.Get(out voxelEnviroment_);
            SingletonManager.Get<InputManager>().ButtonPressed += HandleButtonPressed;

            // Replace removes every "Assets" in the path, not only the last folder, so a path like
            // /x/Game/Assets becomes /x/Game/ before SourceMaps is added. GetFiles throws when the
            // folder does not exist.
            string fileDirectory = Path.Combine(Application.dataPath.Replace("Assets", string.Empty), "SourceMaps");
            string[] files = Directory.GetFiles(fileDirectory);
            gird_ = prefabsManager_.InstantiateNGUIIn<UIGrid>(PrefabNamesNGUI.UIGrid, nguiManager_.UiRoot.gameObject);
            gird_.cellHeight = 60;
            for (int i = 0; i < files.Length; i++)
            {
                // Declared inside the loop so that each button's lambda captures its own path and
                // not the last one.
                string fullFilePath = files[i];
                string fileName = Path.GetFileNameWithoutExtension(fullFilePath);
                UIButton button = prefabsManager_.InstantiateNGUIInAndSetUIText<UIButton>(PrefabNamesNGUI.UIButton, gird_.gameObject, fileName);
                UISprite sprite = button.GetComponent<UISprite>();
                sprite.width = 300;
                sprite.height = 50;

                EventDelegate.Set(button.onClick, () => { SelectFile(fullFilePath); });
            }

            playerManager_.StartPlayerController();
            playerManager_.PlayerController.flight = true;

            queueManager_.AddTask(nguiManager_.SetControlSpriteAlpha);
        }

        private void SelectFile(string fileName)
        {
            // The list is destroyed first so that no second file can be loaded.
            UnityEngine.Object.Destroy(gird_.gameObject);

            // Set before LoadIsland so that the load runs in sync mode.
            voxelEnviroment_.loadSyncMode = true;

            // The absolute path is turned into a file URL for Island.
            voxelSandbox_.LoadIsland(new Island("file:///" + fileName), false);
            voxelSandbox_.AddGraphics();
            voxelSandbox_.AddInteraction();
            voxelSandbox_.VoxelInteraction.creativeMode = true;
            voxelSandbox_.VoxelInteraction.rayCastDistance = 50;
            voxelSandbox_.VoxelInteraction.InstrumentInteraction.FixedTimeEnabled = true;

            // Queued in order, so the sandbox starts before the slots are created and BuildUI
            // runs.
            queueManager_.AddTask(voxelSandbox_.Start);
            queueManager_.AddTask(InitSlots);
        }

        private void InitSlots()
        {
            var slotManager = SingletonManager.Get<SlotManager>();
            // Rebuilds SlotManager's shared slot lists with arguments that differ from the ones
            // SlotManager uses itself.
            SlotLogic.InitSlots(slotManager.slots, true, true);

            voxelSandbox_.BuildUI();
        }

        private void HandleButtonPressed(object sender, InputEventArgs e)
        {
            if (e.keyCode == KeyCode.F5)
            {
                Save();
            }
        }

        private void Save()
        {
            string directory = Path.Combine(Application.dataPath.Replace("Assets", string.Empty), "SavedMaps");
            DateTime now = DateTime.Now;
            // The local time to the second names the file, so two saves within the same second
            // share one path.
            string timestamp = "NewMap_" + now.ToString("yyyyMMdd_HHmmss");
            string filePath = Path.Combine(directory, timestamp);

            // Does nothing when the folder already exists.
            Directory.CreateDirectory(directory);
            // Both serializers get the same path and flag. Each task is started right after it is
            // created.
            VoxelMapFileSerializeTask task = new VoxelMapFileSerializeTask(filePath, true);
            task.Start();
            MapFileSerializeTask mapFileTask = new MapFileSerializeTask(filePath, true);
            mapFileTask.Start();
        }
    }
}
