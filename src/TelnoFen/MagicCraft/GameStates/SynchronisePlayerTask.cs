/*
 * Fetches the player's state with one sync request and spreads it over shared managers. These
 * receive server time, inventory slots and storage, loot items with positions, buildings, spawn
 * position and admin flag, and app-rating state. The managers are looked up when the task starts,
 * and progress of the HTTP request is forwarded as task progress. The task completes only after
 * every part of the response has been applied.
 */
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Infrastructure;
using TelnoFen.MagicCraft.Logic;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.MagicCraft.Models;
using TelnoFen.VoxelEngine;
using Interlace.Amf;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TelnoFen.MagicCraft.GameStates
    {
    public class SynchronisePlayerTask : ProgressableTask
        {
        HttpService httpService_;

        SlotManager slotManager_;

        BuildingsManager buildingsManager_;

        TimeManager timeManager_;

        RateManager rateManager_;

        public SynchronisePlayerTask()
            {
            }

        public override void Start()
            {
            // Looking the managers up here rather than in the constructor means building the task
            // does not depend on them.
            SingletonManager.Get(out httpService_);

            SingletonManager.Get(out slotManager_);
            SingletonManager.Get(out buildingsManager_);
            SingletonManager.Get(out timeManager_);
            SingletonManager.Get(out rateManager_);

            var task = httpService_.Send("sync");
            task.Completed += HandleServerResponse;

            task.Progressed += (s, a) =>
            {
                this.ReportProgress(a.Progress);
            };
            }

        private void HandleServerResponse(object sender, EventArgs args)
            {
            HttpCommandTask task = (HttpCommandTask)sender;
            AmfObject playerAmf = (AmfObject)task.responseAmf.Properties["player"];
            AmfObject commonAmf = (AmfObject)task.responseAmf.Properties["common"];
            AmfArray slots = (AmfArray)playerAmf.Properties["slots"];
            AmfArray storage = (AmfArray)playerAmf.Properties["storage"];

            AmfArray loot = (AmfArray)playerAmf.Properties["loot"];
            AmfArray buildings = (AmfArray)playerAmf.Properties["buildings"];
            AmfArray mainAmf = (AmfArray)playerAmf.Properties["main"];

            AmfArray ratingAmf = (AmfArray)playerAmf.Properties["app_rating"];

            SetTime(commonAmf);
            // Slots and storage are both filled into the same slotManager_.slots, with storage
            // applied second.
            SlotLogic.FillPlayerSlots(slots, slotManager_.slots);
            SlotLogic.FillPlayerSlots(storage, slotManager_.slots);
            FillLoot(loot);
            FillBuildings(buildings);

            SetMainData(mainAmf);
            SetRating(ratingAmf);
            Complete();
            }

        private void SetTime(AmfObject amf)
            {
            // Convert.ToInt32 accepts any numeric boxed type and rounds doubles; for example,
            // 1.5e9 becomes 1500000000.
            timeManager_.SetStartTime(Convert.ToInt32(amf.Properties["server_time"]));
            }

        void FillLoot(AmfArray lootAmf)
            {
            // The loot list is replaced on each sync, not merged.
            slotManager_.loot = new List<LootItem>();

            foreach (AmfObject lootItemAmf in lootAmf.DenseElements)
                {
                int loot_id = (int)lootItemAmf.Properties["loot_id"];
                // The (int) unboxing needs a boxed int; the UInt16 cast then wraps values above
                // 65535.
                UInt16 artikulId = (UInt16)(int)lootItemAmf.Properties["artikul_id"];
                int count = (int)lootItemAmf.Properties["cnt"];

                // Convert.ToSingle accepts any numeric boxed type, whereas the (int) unboxing on
                // ids needs exactly a boxed int.
                float x = Convert.ToSingle(lootItemAmf.Properties["x"]);
                float y = Convert.ToSingle(lootItemAmf.Properties["y"]);
                float z = Convert.ToSingle(lootItemAmf.Properties["z"]);
                Vector3 pos = new Vector3(x, y, z);

                LootItem loot = new LootItem(artikulId, pos, loot_id);
                loot.count = count;

                slotManager_.loot.Add(loot);
                }
            }

        void FillBuildings(AmfArray buildingsAmf)
            {
            // The building map is rebuilt from scratch and keyed by BuildingRef, so a repeated ref
            // keeps the last entry. Sync is called only after the whole map is filled.
            buildingsManager_.buildings = new Dictionary<string, BuildingModel>();

            foreach (AmfObject buildingAmf in buildingsAmf.DenseElements)
                {
                string refId = buildingAmf.Properties["ref_id"].ToString();
                int buildingDataId = (int)buildingAmf.Properties["building_id"];
                int x = (int)buildingAmf.Properties["x"];
                int y = (int)buildingAmf.Properties["y"];
                int z = (int)buildingAmf.Properties["z"];

                BuildingModel building = new BuildingModel(refId, buildingDataId, x, y, z);
                buildingsManager_.buildings[building.BuildingRef] = building;
                }

            buildingsManager_.Sync();
            }

        void SetMainData(AmfArray mainAmf)
            {
            foreach (AmfObject main in mainAmf.DenseElements)
                {
                    // The spawn position is reset to zero for every main entry and is not read
                    // from the response.
                    slotManager_.playerSpawnPosition = Vector3.zero;

                    if (main.Properties.ContainsKey("flags"))
                        {
                        int flags = (int)main.Properties["flags"];
                        // flags is truncated to a byte before bit 0 is read, so only its low eight
                        // bits matter; for example, 256 becomes 0.
                        slotManager_.isAdmin = VoxelMath.GetBit((byte)flags, 0);
                        }
                }
            }

        private void SetRating(AmfArray ratingAmf)
            {
            // Rating data is read only until it has loaded once; after that, later syncs keep the
            // values already in RateManager.
            if (rateManager_.loaded)
                {
                return;
                }

            // An absent or empty rating array disables rating without setting loaded, so a later
            // sync reads it again, though nothing sets disabled back to false.
            if (ratingAmf == null || ratingAmf.DenseElements.Count == 0)
                {
                rateManager_.disabled = true;
                return;
                }

            // Only the first array element is used.
            AmfObject rating = (AmfObject)ratingAmf.DenseElements[0];

            rateManager_.reward_time = Convert.ToInt32(rating.Properties["reward_time"]);
            rateManager_.refusal_time = Convert.ToInt32(rating.Properties["refusal_time"]);
            rateManager_.refusal_cnt = Convert.ToInt32(rating.Properties["refusal_cnt"]);
            rateManager_.rating = Convert.ToInt32(rating.Properties["rating"]);

            // not work if user has vote
            if (rateManager_.reward_time != 0 || rateManager_.rating > 0 || rateManager_.refusal_cnt > 0)
                {
                // Any single condition is enough; for example, rating 0 and reward_time 0 with
                // refusal_cnt 1 still disables.
                rateManager_.disabled = true;
                }

            rateManager_.loaded = true;

            Log.Temp($"rating_time {rateManager_.reward_time}\nrefusal_time {rateManager_.refusal_time}\nrefusal_cnt {rateManager_.refusal_cnt}\nrating {rateManager_.rating}\ndisabled {rateManager_.disabled}\nloaded {rateManager_.loaded}");
            }
        }
    }
