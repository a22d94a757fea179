/*
 * Loads a voxel map and its content, then turns content tables into per-voxel render settings.
 * LoadMap queues the model texts and the map bytes and schedules InitVoxelManager on the queue
 * manager. OnDataLoaded has already requested the texture atlas bundle and the environment
 * prefabs. InitVoxelManager uses all of these to size the shared settings tables and fill them in
 * a fixed order: textures, mesh builders, custom models, flags. It then parses the map bytes and
 * starts particles. Start reveals the camera, hooks cloud updates and hands control to the runtime
 * singleton.
 */
using TelnoFen.Infrastructure;
using TelnoFen.Infrastructure.FileSystem;
using TelnoFen.VoxelEngine;
using TelnoFen.VoxelEngine.MapFile;
using System.Collections.Generic;
using UnityEngine;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.MeshParser;
using TelnoFen.FX;

namespace TelnoFen.VoxelEngine {
    /// <summary>
    /// Singleton that prepares the shared VoxelManager settings; it owns the map and atlas file
    /// holders and releases them in Dispose.
    /// </summary>
    public class VoxelEnviroment : Singleton {

        FileHolder mapDatFile_;
        VoxelEnviromentRuntime runtime_;
        FileHolder textureBundleFile_;
        CameraManager cameraManager_;
        FilesManager filesManager_;
        PrefabsManager prefabsManager_;
        VoxelManagerSettings settings_;
        UnityEvent unityEvent_;
        VoxelManager voxelManager_;
        FXManager fxManager_;
        public bool loadSyncMode = false;
        public VoxelMapFile mapFile;
        public LoadInitialChunksTask LoadInitialChunksTask;
        /// <summary>
        /// Loaded model text files keyed by voxel model id; stays null until LoadMap calls
        /// PreloadVoxelModels.
        /// </summary>
        Dictionary<ushort, FileHolder> VoxelModels;

        public VoxelEnviroment() {}

        public void LoadMap(string mapUrl, bool useDefaultHosting = true) {
            
            // Model loads are queued before the map load task so every file is requested before
            // InitVoxelManager runs from the queue.
            PreloadVoxelModels();

            mapDatFile_ = filesManager_.AddLoadTask(mapUrl, FileType.Bytes, null, useDefaultHosting);
            SingletonManager.Get(out QueueManager queueManager);
            queueManager.AddTask(InitVoxelManager);
        }

        public override void Init() {
            
            SingletonManager.Get(out filesManager_);
            SingletonManager.Get(out prefabsManager_);
            SingletonManager.Get(out voxelManager_);
            SingletonManager.Get(out cameraManager_);
            SingletonManager.Get(out unityEvent_);
            SingletonManager.Get(out fxManager_);
            SingletonManager.Get(out runtime_);

            // Builds the eight horizontal neighbour offsets: y stays 0 while z and x each run over
            // -1..1, and the centre (0,0,0) is skipped, so 9 - 1 = 8 entries.
            VoxelKey.Neighbours = new VoxelKey[8];
            int index = 0;
            int y = 0;
            for (int z = -1; z <= 1; ++z) {
                for (int x = -1; x <= 1; ++x) {
                    if (z == 0 && y == 0 && x == 0)
                        continue;
                    VoxelKey.Neighbours[index] = new VoxelKey(z, y, x);
                    ++index;
                }
            }

            // The environment stays hidden until Start makes it visible.
            cameraManager_.SetVisiblePlease(this, false);

            settings_ = voxelManager_.Settings;
            LoadInitialChunksTask = new LoadInitialChunksTask();
        }

        static bool allowLog = false;
        internal static void Report(string message, VoxelChunk chunk) {
            if (allowLog) {
            }
        }

        public override void OnDataLoaded() {
            // Requests the atlas bundle that InitVoxelManager later reads for the "atlas" texture
            // and the "meta" JSON.
            string atlasFullBundlePath = ContentMap.Atlases[6].GetFullBundlePath();
            textureBundleFile_ = filesManager_.AddLoadBundleTask(atlasFullBundlePath);
            prefabsManager_.Load(CompileConstants.MOBILE? PrefabHolders.EnviromentMobile : PrefabHolders.Enviroment);
        }

        public override void Dispose() {
            textureBundleFile_.Dispose();
            mapDatFile_.Dispose();
        }

        public void Start() {
            
            cameraManager_.SetVisiblePlease(this, true);
            
            unityEvent_.Subscribe(UnityEventType.Update, voxelManager_.Clouds.UpdateClouds);
           
            runtime_.Start();
        }


        /// <summary>
        /// Picks a mesh builder for each voxel by its model id: 0, 1 and 4 use the box builder, 2
        /// cross, 3 stair, 10 slab, 11 carpet, and any other id the custom builder. All builders
        /// share one instance per kind, built with the settings' UV size.
        /// </summary>
        void AssignMeshBuilders() {
            Vector2 uvSize = settings_.uvSize;
            BoxBuilder boxBuilder = new BoxBuilder(uvSize);
            CrossBuilder crossBuilder = new CrossBuilder(uvSize);
            StairBuilder stairBuilder = new StairBuilder(uvSize);
            CustomBuilder customBuilder = new CustomBuilder(uvSize);
            SlabBuilder slabBuilder = new SlabBuilder(uvSize);
            CarpetBuilder carpetBuilder = new CarpetBuilder(uvSize);

            settings_.defaultMeshBuilders = boxBuilder;

            foreach (var voxel in ContentMap.Voxels.Values) {
                var voxelId = (ushort)voxel.id;
                var data = settings_.dataMap[voxelId];

                // A voxel with no textures matched in AssignTextures may have no data yet, so an
                // empty entry is created here; its ModelId is still needed by AssignVoxelModels.
                if (data == null) {
                    data = new VoxelData();
                    settings_.dataMap[voxelId] = data;
                }

                data.ModelId = voxel.model_id;
                data.soundGroup = voxel.sound_group_id;

                MeshBuilder builder;

                switch (voxel.model_id) {

                    case 0:
                    case 1:
                    case 4:
                        builder = boxBuilder;
                        break;

                    case 2:
                        builder = crossBuilder;
                        break;

                    case 3:
                        builder = stairBuilder;
                        break;

                    case 10:
                        builder = slabBuilder;
                        break;

                    case 11:
                        builder = carpetBuilder;
                        break;

                    default:
                        builder = customBuilder;
                        break;
                }

                settings_.AddBuilder(voxelId, builder);
            }

        }

        /// <summary>
        /// Reads atlas positions for each texture id from the bundle metadata, then writes per-side
        /// UVs into each voxel's data. Metadata ids missing from the texture table are ignored.
        /// </summary>
        void AssignTextures(JSONObject jsonMeta) {

            foreach (JSONObject item in jsonMeta.list) {

                int textureId = 0;
                item.GetField(ref textureId, "id", null);
                
                if (ContentMap.Textures.TryGetValue(textureId, out TexturesEntries entry)) {
                    item.GetField(ref entry.atlasX, "x", null);
                    item.GetField(ref entry.atlasY, "y", null);
                }
            }

            var list = new List<VoxelTexturesEntries>(ContentMap.VoxelTextures.Values);
            // Sorting by texture_num means that when several entries cover the same side, the one
            // with the higher number is applied last and wins.
            list.Sort((a, b) => a.texture_num.CompareTo(b.texture_num));

            var errorTextureId = ContentMap.ClientSettings.errorTexture;
            var errorTexture = ContentMap.Textures[errorTextureId];

            // The default voxel data shows the error texture on every box side; AssignVoxelModels
            // falls back to its side 0 UV.
            settings_.defaultVoxelData = new VoxelData();
            settings_.defaultVoxelData.TexUVs = new Dictionary<byte, TextureUV>();

            foreach (byte side in BoxSide.sides) {
                settings_.defaultVoxelData.TexUVs[side] = new TextureUV(
                    new Vector2(errorTexture.atlasX, errorTexture.atlasY),
                    errorTexture.flags
                );
            }

            foreach (var voxel in ContentMap.Voxels.Values) {
                
                var anyMatch = false;
                foreach (var item in list) {

                    if (item.voxel_id == voxel.id && ContentMap.Textures.TryGetValue(item.texture_id, out var texture)) {
                        anyMatch = true;
                        // The transparency flag is passed on each lookup; GetVoxelData supplies
                        // the data entry for this voxel id.
                        var data = settings_.GetVoxelData((ushort)voxel.id, voxel.transparency == 1);
                        var sides = GetSideBySide(item.side);
                        foreach (var side in sides) {
                            data.TexUVs[side] = new TextureUV(
                                new Vector2(texture.atlasX, texture.atlasY),
                                texture.flags
                            );
                        }
                    }
                }

                // A voxel with no usable texture entry gets the error texture on all sides instead
                // of keeping missing UVs.
                if (!anyMatch) {
                    var data = settings_.GetVoxelData((ushort)voxel.id, voxel.transparency == 1);
                    foreach (var side in BoxSide.sides) {
                        data.TexUVs[side] = new TextureUV(
                            new Vector2(errorTexture.atlasX, errorTexture.atlasY),
                            errorTexture.flags
                        );
                    }
                }

                if (!string.IsNullOrEmpty(voxel.light_color)) {
                    settings_.AddLightSource((ushort)voxel.id, voxel.light_color);
                }
            }
        }

        void AssignVoxelFlags() {
            foreach (var voxel in ContentMap.Voxels.Values) {
                settings_.SetFlags((ushort)voxel.id, voxel);
            }
        }

        /// <summary>
        /// Builds a mesh from each loaded OBJ model for every voxel whose ModelId matches the
        /// model's key. Runs after AssignMeshBuilders, which sets ModelId, and after
        /// AssignTextures, which supplies the UV offset.
        /// </summary>
        void AssignVoxelModels() {

            if (VoxelModels == null)
                return;

            foreach (var item in VoxelModels) {
                var objParser = new ObjParser();
                objParser.Parse(item.Value.loadedText);
                
                // The model is treated as quads of four vertices, each with six triangle indices.
                // For example, 10 vertices give 10 / 4 = 2 quads and 12 indices.
                var visibleQuadCount = objParser.rawMesh.ver.Count / 4;
                var count = visibleQuadCount * 6;

                var verticies = objParser.rawMesh.ver.ToArray();
                var normals = objParser.rawMesh.nor.ToArray();
                var colors = objParser.rawMesh.col.ToArray();
                var uvs = objParser.rawMesh.tex.ToArray();

                var triangles = new int[count];
                var prevTriangles = objParser.rawMesh.tri.ToArray();

                // Parsed indices past the quad count are dropped, and missing ones are filled with
                // 0, so the array always holds exactly count entries.
                for (int i = 0; i < count; i++) {

                    if (i < prevTriangles.Length) {
                        triangles[i] = prevTriangles[i];
                    } else {
                        triangles[i] = 0;
                    }
                }

                for (ushort i = 0; i < settings_.dataMap.Length; i++) {
                    var data = settings_.dataMap[i];
                    if (data != null && data.ModelId == item.Key) {

                        var mesh = new Mesh();
                        mesh.SetSize(visibleQuadCount);
                        mesh.vertices = verticies;
                        mesh.normals = normals;
                        mesh.colors = colors;
                        mesh.uv = new Vector2[uvs.Length];
                        mesh.triangles = triangles;
                        mesh.visibleQuadCount = visibleQuadCount;

                        // Uses the first UV found in the voxel's side map as the atlas offset for
                        // the whole model, or the default data's side 0 UV when the map is empty.
                        var texUV = settings_.defaultVoxelData.TexUVs[0];
                        foreach (var sideUV in data.TexUVs.Values) {
                            texUV = sideUV;
                            break;
                        }

                        for (int j = 0; j < uvs.Length; j++) {
                            // Model UVs are scaled to one atlas cell and moved to the texture's
                            // cell. For example, with uv (0.5, 1), uvSize (0.0625, 0.0625) and
                            // offset (0.25, 0.5), the result is (0.28125, 0.5625).
                            mesh.uv[j] = new Vector2(uvs[j].x * settings_.uvSize.x, uvs[j].y * settings_.uvSize.y) + texUV.uv;
                        }
                        
                        data.Mesh = mesh;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a content side code to the box sides it covers. Code 2 covers four sides, and any
        /// code not listed, including 0, covers all sides.
        /// </summary>
        byte[] GetSideBySide(int side) {
            switch (side) {
                //front
                case 1:
                    return new byte[] { 2 };
                case 2:
                    return new byte[] { 1, 4, 0, 5 };
                //left
                case 3:
                    return new byte[] { 3 };
                //back
                case 4:
                    return new byte[] { 1 };
                //bottom
                case 5:
                    return new byte[] { 0 };
                //right
                case 6:
                    return new byte[] { 5 };
                case 7:
                    return new byte[] { 4 };
                //all
                default:
                    return BoxSide.sides;
            }
        }

        /// <summary>
        /// Keyed by model id, so a duplicate id in the content makes Dictionary.Add throw; models
        /// without a filename get no load task.
        /// </summary>
        void PreloadVoxelModels() {
            VoxelModels = new Dictionary<ushort, FileHolder>();
            foreach (var item in ContentMap.VoxelModels.Values) {
                if (!string.IsNullOrEmpty(item.filename)) {
                    VoxelModels.Add((ushort)item.id, filesManager_.AddLoadTextTask(item.GetFullnamePath()));
                }
            }
        }

        /// <summary>
        /// Runs from the queue after LoadMap; it needs the atlas bundle, prefabs and map bytes to
        /// be loaded, and it must finish before Start.
        /// </summary>
        void InitVoxelManager() {

            PersistanceManager.Get(out PersistanceUserSettings userSettings);

            settings_.useLight = true;
            var holder = prefabsManager_.GetPrefab(PrefabNames.VoxelMaterialHolder);
            var mats = holder.GetComponent<Renderer>().sharedMaterials;

            // useLight is set true just above, so the first shared material is always the one
            // copied here.
            settings_.VoxelMaterial = new Material(settings_.useLight ? mats[0] : mats[1]);
            settings_.CloudMaterial = new Material(mats[2]);
            settings_.CloudMaterial.color = new Color(1, 1, 1, 0.25f);
            settings_.CursorMaterial = new Material(mats[3]);
            settings_.CursorDestroyMaterial = new Material(mats[4]);

       
            var texture = textureBundleFile_.loadedAssetBundle.LoadAsset<Texture2D>("atlas");
            settings_.VoxelMaterial.mainTexture = texture;

            // The tables are indexed directly by voxel id, so they are sized by the largest id
            // rather than by the number of voxels. For example, ids 1, 5 and 9 give arrays of
            // length 10.
            int maxIndex = 0;
            int count = 0;
            foreach (var voxel in ContentMap.Voxels.Values) {
                count++;
                if (voxel.id > maxIndex) {
                    maxIndex = voxel.id;
                }
            }

            settings_.dataMap = new VoxelData[maxIndex + 1];
            settings_.meshBuilders = new MeshBuilder[maxIndex + 1];

            var metaInfoFile = textureBundleFile_.loadedAssetBundle.LoadAsset<TextAsset>("meta");
            var json = new JSONObject(metaInfoFile.text);
            // Order matters: textures create data entries, builders set ModelId, and models read
            // both; flags come last.
            AssignTextures(json);
            AssignMeshBuilders();
            AssignVoxelModels();
            AssignVoxelFlags();

            //Read Map
            settings_.mapFile = new VoxelMapFile(this.mapDatFile_.loadedBytes, this.loadSyncMode);

            //Init particle system
            fxManager_.InitParticleSystem();
        }
    }
}
