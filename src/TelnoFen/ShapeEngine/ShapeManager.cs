/*
 * Places the island's objects (portals, crystals and the like). InitLoading takes the object rows
 * of the island (island_objects by template for a private island, common_island_objects by island
 * for a common one), loads each row's object model bundle and, once it is in, instantiates the
 * model at the row's position and rotation with a Shape that carries the row and the model's type.
 * Shapes lists the placed objects for ShapeInteraction.
 */
using System.Collections.Generic;
using TelnoFen.Infrastructure;
using TelnoFen.Infrastructure.FileSystem;
using TelnoFen.MagicCraft.Content;
using UnityEngine;

namespace TelnoFen.ShapeEngine
{
	public class ShapeManager : Singleton
	{
		private FilesManager filesManager_;
		private QueueManager queueManager_;

		public ShapeManager()
		{
			Shapes = new List<Shape>();
		}

		public List<Shape> Shapes { get; private set; }

		public override void Init()
		{
			SingletonManager.Get(out filesManager_);
			SingletonManager.Get(out queueManager_);
		}

		public void InitLoading(Island island)
		{
			Clear();
			if (island.islandsEntry != null)
			{
				foreach (var entry in ContentMap.IslandObjects.Values)
				{
					if (entry.template_id == island.islandsEntry.intKey)
						Load(entry.object_model_id, entry.pos, entry.rotation, shape => shape.SetId(entry));
				}
			}
			else if (island.commonIslandsEntry != null)
			{
				foreach (var entry in ContentMap.CommonIslandObjects.Values)
				{
					if (entry.island_id == island.commonIslandsEntry.intKey)
						Load(entry.object_model_id, entry.pos, entry.rotation, shape => shape.SetId(entry));
				}
			}
		}

		public override void Dispose()
		{
			Clear();
		}

		private void Load(int modelId, string position, string rotation, System.Action<Shape> setId)
		{
			ObjectModelsEntries model;
			if (!ContentMap.ObjectModels.TryGetValue(modelId, out model))
			{
				Log.Warning("No object model {0}", modelId);
				return;
			}

			FileHolder holder = filesManager_.AddLoadBundleTask(model.GetFullBundlePath());
			// Queued behind the bundle's load, so the prefab is there when this runs.
			queueManager_.AddTask(() =>
			{
				GameObject prefab = holder.GetBundle<GameObject>();
				GameObject view = prefab != null ? Object.Instantiate(prefab) : new GameObject();
				view.transform.position = Vector3Utils.Parse(position);
				view.transform.eulerAngles = Vector3Utils.Parse(rotation);

				Shape shape = view.AddComponent<Shape>();
				setId(shape);
				shape.typeId = model.type_id;
				shape.fileHolder = holder;
				shape.SetName(model.title);
				shape.UpdateColliders();
				Shapes.Add(shape);
			});
		}

		private void Clear()
		{
			foreach (var shape in Shapes)
			{
				if (shape != null)
					Object.Destroy(shape.gameObject);
			}
			Shapes.Clear();
		}
	}
}
