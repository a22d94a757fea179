/*
 * Keeps the player's placed buildings by reference: the list the sync reply brings, plus those
 * placed or removed since. Opening a building makes its craft grid current and asks for the craft
 * window.
 */
using System;
using System.Collections.Generic;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Models;

namespace TelnoFen.MagicCraft.Managers
{
    public class BuildingsManager : Singleton
    {
        public Dictionary<string, BuildingModel> buildings = new Dictionary<string, BuildingModel>();

        public event EventHandler<EventArgs> OpenCraftWindow;

        /// <summary>
        /// Called once the sync reply has replaced the buildings.
        /// </summary>
        public void Sync()
        {
            Log.Info("Buildings synchronised: {0}", buildings.Count);
        }

        public void AddBuilding(string buildingRef, int buildingType, int x, int y, int z)
        {
            buildings[buildingRef] = new BuildingModel(buildingRef, buildingType, x, y, z);
        }

        public void RemoveBuilding(string buildingRef, int buildingType)
        {
            buildings.Remove(buildingRef);
        }

        public void OpenBuilding(string buildingRef)
        {
            if (!buildings.ContainsKey(buildingRef))
            {
                Log.Warning("Unknown building " + buildingRef);
                return;
            }

            SingletonManager.Get<CraftManager>().SelectMediator(buildingRef);
            OpenCraftWindow?.Invoke(this, EventArgs.Empty);
        }
    }
}
