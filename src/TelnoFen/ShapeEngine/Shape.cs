/*
 * Unity component that gives a scene object an id and records which kind of island it belongs to.
 * It is local by default, and private or common once SetId receives the matching entry. It also
 * caches the colliders under its object so CheckCollision can test points against their bounds;
 * until UpdateColliders runs, every check returns false.
 */
using UnityEngine;

using TelnoFen.Infrastructure.FileSystem;
using TelnoFen.MagicCraft.Content;
using System;
namespace TelnoFen.ShapeEngine {
	public class Shape : MonoBehaviour {
		public int id;
		public int typeId;
		public IslandObjectsEntries islandObjectEntry { get; private set; }
        public CommonIslandObjectsEntries commonIslandObjectEntry { get; private set; }
		public bool IsPrivateIsland { get; private set; }
		public bool IsCommonIsland { get; private set; }
		public bool IsLocalIsland { get; private set; }
		public FileHolder fileHolder;
		private Collider[] colliders;

		public Shape() {
			IsPrivateIsland = false;
			IsCommonIsland = false;
			IsLocalIsland = true;
		}

		/// <summary>
		/// Changes only the id and leaves the island flags as they are.
		/// </summary>
		public void SetId(int id) {
			this.id = id;
		}

		public void SetId(IslandObjectsEntries entry) {
			id = entry.id;
			islandObjectEntry = entry;
			IsPrivateIsland = true;
			IsLocalIsland = false;
		}

        public void SetId(CommonIslandObjectsEntries entry)
        {
            id = entry.id;
            commonIslandObjectEntry = entry;
            IsCommonIsland = true;
            IsLocalIsland = false;
        }

		public void SetName(string name) {
			this.gameObject.name = "shape:" + name;
			this.name = name;
		}

		/// <summary>
		/// The array is filled only on the first call and never rebuilt, so colliders added to
		/// children later are not seen.
		/// </summary>
		public void UpdateColliders() {
			if (colliders == null){
				colliders = this.gameObject.GetComponentsInChildren<Collider>();
			}
		}

		public bool CheckCollision (Vector3 point) {
			if (colliders != null) {
				for (int i = 0; i < colliders.Length; i++) {
					if (colliders[i] != null) {
						// Bounds are world-space axis-aligned boxes, so a point inside a rotated
						// collider's box but outside its shape still counts as a hit.
						if (colliders[i].bounds.Contains(point)) return true;
					}
				}
			}
			return false;
		}

		public override string ToString() {
			string mapTitle = string.Empty;
            // If both entries were set, the private one decides the title.
            if (islandObjectEntry != null)
            {
                mapTitle = "Private island";
            }
            else if (commonIslandObjectEntry != null)
            {
                mapTitle = "Multyplayer island";
            }
            else
            {
                mapTitle = "Local map";
            }
			return string.Format("Shape {0}: {1}, {2}", this.name, this.id, mapTitle);
		}
	}
}
