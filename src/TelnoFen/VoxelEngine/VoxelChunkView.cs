/*
 * Wraps one GameObject and Mesh that show part of a chunk. Instances come from a static pool.
 * Create adds the renderer, filter or collider only the first time a pooled view needs them, then
 * places and activates the object. Release deactivates the object and returns it to the pool.
 */
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
    /// <summary>
    /// Класс визуальной репрезентации чанка
    /// </summary>
    public class VoxelChunkView
    {
        public GameObject GameObject { get; private set; }
        public UnityEngine.Mesh Mesh { get; private set; }

        private static ObjectPool<VoxelChunkView> pool = new ObjectPool<VoxelChunkView>();
        private MeshFilter meshFilter_;
        private MeshCollider collider_;

        /// <summary>
        /// Every view is put on layer 8 and owns its own Mesh for its whole pooled life.
        /// </summary>
        public VoxelChunkView()
        {
            GameObject = new GameObject();
            GameObject.layer = (int)UnityLayers.VoxelEnviroment;
            Mesh = new UnityEngine.Mesh();
        }

        internal static VoxelChunkView Create(Material material, Transform parent, Vector3 position, bool addRenderer, bool addCollider)
        {
            VoxelChunkView view = pool.Get();
            // A reused view already has its components, so the material is assigned only when they
            // are first added.
            if (addRenderer && view.meshFilter_ == null)
            {
                var meshRenderer = view.GameObject.AddComponent<MeshRenderer>();
                view.meshFilter_ = view.GameObject.AddComponent<MeshFilter>();
                meshRenderer.sharedMaterial = material;
                view.meshFilter_.sharedMesh = view.Mesh;
            }
            if (addCollider && view.collider_ == null)
            {
                view.collider_ = view.GameObject.AddComponent<MeshCollider>();
                view.collider_.convex = false;
            }
            // Parenting keeps local values (false), and position then sets the world position
            // directly.
            view.GameObject.transform.SetParent(parent, false);
            view.GameObject.transform.position = position;
            view.GameObject.SetActive(true);
            return view;
        }

        /// <summary>
        /// The mesh is not cleared here; a reused view keeps its old geometry until it is filled
        /// again.
        /// </summary>
        internal void Release()
        {
            if (GameObject != null)
            {
                GameObject.SetActive(false);
            }
            pool.Release(this);
        }
    }
}
