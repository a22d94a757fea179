/*
 * Builds a small 3D preview of an articul under a given parent transform, choosing the model by
 * what the articul defines. A non-zero model_id uses an InstrumentView, and a non-zero voxel_id
 * builds a single-voxel mesh. Any other articul uses an ArtikulView, and a null articul gets a
 * plain cube. View exposes the resulting transform. The object owns the created GameObject and a
 * voxel's mesh, which Dispose destroys, so callers must dispose it when the preview is no longer
 * needed.
 */
using System;
using TelnoFen.Infrastructure;
using TelnoFen.VoxelEngine;
using DG.Tweening;
using UnityEngine;

namespace TelnoFen.MagicCraft
{
    public class ArtikulItemView : IDisposable
    {
        private VoxelEngine.MeshBuilder builder;

        private GameObject gameobject_;

        private UnityEngine.Mesh mesh_;

        InstrumentView instrumantView_;

        ArtikulView articulView_;

        public ArtikulItemView(Transform parent, TelnoFen.MagicCraft.Content.ArtikulsEntries articul, float yOffset = 0f, float scale = 0.2f)
        {
            

            var voxelManager = SingletonManager.Get<TelnoFen.VoxelEngine.VoxelManager>();
            float offset = 0;

            if (articul != null)
            {
                if (articul.model_id != 0)
                {
                    instrumantView_ = new InstrumentView(articul.model_id);

                    offset = 0;

                    gameobject_ = instrumantView_.View;

                    gameobject_.transform.SetParent(parent, false);
                    // Instrument models are enlarged 2.5 times relative to the others. With the
                    // default scale of 0.2, that gives 0.5 against 0.2 for voxels and cubes.
                    gameobject_.transform.localScale = Vector3.one * 2.5f * scale;
                    gameobject_.transform.localPosition = new Vector3(offset, yOffset, offset);
                }
                else
                    if (articul.voxel_id != 0)
                {


                    MeshBuilder builder;
                    VoxelData voxelData;
                    // The id is cast to ushort, so only ids that fit in 16 bits address the
                    // intended voxel.
                    voxelManager.Settings.GetMeshData((ushort)articul.voxel_id, out voxelData, out builder);

                    // When the settings supply no builder for this voxel, a plain cube stands in
                    // so the preview is never empty.
                    if (builder == null)
                    {
                        gameobject_ = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    }
                    else
                    {
                        gameobject_ = new GameObject("view");

                        var meshRenderer = gameobject_.AddComponent<MeshRenderer>();
                        var meshFilter = gameobject_.AddComponent<MeshFilter>();

                        // Each preview gets its own new Mesh, so building one voxel never
                        // overwrites another preview's geometry.
                        meshFilter.sharedMesh = mesh_ = new UnityEngine.Mesh();
                        builder.BuildSingleVoxel(voxelData, meshFilter.sharedMesh);

                        meshRenderer.sharedMaterial = voxelManager.Settings.VoxelMaterial;
                    }

                    // Voxel previews are shifted by -0.1 on x and z, while instrument models and
                    // cubes sit at 0.
                    offset = -0.1f;

                    gameobject_.transform.SetParent(parent, false);
                    gameobject_.transform.localScale = Vector3.one * scale;
                    gameobject_.transform.localPosition = new Vector3(offset, yOffset, offset);
                }
                else
                {
                    articulView_ = new ArtikulView(articul.id);

                    gameobject_ = articulView_.View;

                    gameobject_.transform.SetParent(parent, false);
                    // The local position is left as ArtikulView set it, so yOffset does not apply
                    // in this branch.
                    gameobject_.transform.localScale = Vector3.one * scale;
                }
            }
            else
            {
                gameobject_ = GameObject.CreatePrimitive(PrimitiveType.Cube);

                offset = 0;

                gameobject_.transform.SetParent(parent, false);
                gameobject_.transform.localScale = Vector3.one * scale;
                gameobject_.transform.localPosition = new Vector3(offset, yOffset, offset);
            }
        }

        public Transform View
        {
            get
            {
                return gameobject_.transform;
            }
        }

        public void Dispose()
        {
            if (gameobject_ != null)
            {
                UnityEngine.Object.Destroy(gameobject_);
            }
            // The preview's own mesh is not destroyed with its GameObject.
            if (mesh_ != null)
            {
                UnityEngine.Object.Destroy(mesh_);
            }
        }
    }
}
