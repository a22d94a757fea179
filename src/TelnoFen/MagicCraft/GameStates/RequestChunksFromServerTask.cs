/*
 * Progress-reporting task that downloads per-chunk voxel changes for the player's own island or
 * another player's island. It writes them into the diff arrays of chunks that VoxelManager already
 * holds. HTTP progress is forwarded as task progress, and the task completes once every returned
 * chunk has been processed.
 */
using TelnoFen.Infrastructure;
using TelnoFen.VoxelEngine;
using Interlace.Amf;
using System;

namespace TelnoFen.MagicCraft.GameStates
    {
    public class RequestChunksFromServerTask : ProgressableTask
        {
        private VoxelManager voxelManager_;

        HttpService httpService_;
        private bool isOtherPlayerIsland_;

        public RequestChunksFromServerTask(bool isOtherPlayerIsland = false)
            {
            SingletonManager.Get(out httpService_);

            SingletonManager.Get(out voxelManager_);
            this.isOtherPlayerIsland_ = isOtherPlayerIsland;
            }

        public override void Start()
            {
            StringDic requestParams;
            // Another player's island uses a different command and also sends that player's id
            // from DataStorage.
            if (isOtherPlayerIsland_)
                {
                requestParams = httpService_.BuildRequest("other_player_island_chunks");
                requestParams["other_pers_id"] = DataStorage.otherPlayerId;
                }
            else
                {
                requestParams = httpService_.BuildRequest("island_chunks_all");
                }

            HttpCommandTask task = httpService_.Send(requestParams);

            task.Progressed += (sender, args) =>
            {
                ReportProgress(args.Progress);
            };

            task.Completed += HandleHttpServiceServerResponse;
            }

        void HandleHttpServiceServerResponse(object sender, EventArgs e)
            {
            HttpCommandTask task = (HttpCommandTask)sender;
            // Each element of chunks carries x, y and z, plus an optional chunk map of voxel
            // values and an optional rotation map, both keyed by voxel index as a string.
            AmfArray chunksAmf = (AmfArray)task.responseAmf.Properties["chunks"];
            foreach (AmfObject chunkAmf in chunksAmf.DenseElements)
                {
                int x = (int)chunkAmf.Properties["x"];
                int y = (int)chunkAmf.Properties["y"];
                int z = (int)chunkAmf.Properties["z"];
                VoxelKey key = new VoxelKey(x, y, z);
                VoxelChunk chunk = voxelManager_.GetChunk(key);
                
                AmfObject chunkProps = chunkAmf.Properties["chunk"] as AmfObject;

                AmfObject chunkRotationProps = chunkAmf.Properties["rotation"] as AmfObject;

                // Chunks that VoxelManager does not return are skipped, and the task still
                // completes.
                if (chunk != null)
                    {
                    if (chunkProps != null || chunkRotationProps != null)
                        {
                        // The diff array is created once and then reused, so entries that are
                        // absent from this response keep their earlier contents.
                        if (chunk.dif == null)
                            chunk.dif = new Array3D<VoxelHolder>();

                        if (chunkProps != null)
                            {
                            foreach (var prop in chunkProps.Properties)
                                {
                                // Keys are indices sent as strings; for example, key "37" with
                                // value 5 stores value 5 at dif[37].
                                int id = int.Parse(prop.Key);
                                VoxelHolder value = new VoxelHolder();
                                // The boxed int is narrowed without a check, so values above 65535
                                // wrap; for example, 70000 becomes 4464.
                                value.value = (ushort)(int)prop.Value;
                                chunk.dif[id] = value;
                                }
                            }

                        if (chunkRotationProps != null)
                            {
                            foreach (var prop in chunkRotationProps.Properties)
                                {
                                int id = int.Parse(prop.Key);
                                // Values are applied before rotations, so a rotation for the same
                                // index lands in the holder just filled. A new holder is made only
                                // when dif has nothing at that index.
                                VoxelHolder vHolder = chunk.dif[id];
                                if (vHolder == null)
                                    vHolder = new VoxelHolder();

                                // The byte cast keeps the low eight bits; for example, 258 becomes
                                // 2.
                                vHolder.rotation = (byte)(int)prop.Value;
                                chunk.dif[id] = vHolder;
                                }
                            }
                        }
                    }
                }

            Complete();
            }
        }
    }
