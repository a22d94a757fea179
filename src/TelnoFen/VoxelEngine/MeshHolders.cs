/*
 * Supplies target meshes to builders in two ways. SingleMeshHolder hands out one fixed mesh for
 * every request. MultiPoolMeshHolder fills one large buffer; when a request would overflow it, or
 * when CloseBuffer is called, the used quads are copied into the smallest pooled mesh that fits.
 * The pools are static and shared by every MultiPoolMeshHolder instance. Release returns each
 * collected mesh to the pool its poolSizeIndex points at.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
  public class SingleMeshHolder : MeshHolder
  {
    public SingleMeshHolder(Mesh mesh)
    {
      currentMesh_ = mesh;
    }

    internal override Mesh GetMeshForOneQuad()
    {
      return currentMesh_;
    }

    internal override Mesh GetMeshForQuads(int count)
    {
      return currentMesh_;
    }
  }

  public class MultiPoolMeshHolder : MeshHolder
  {
    class SizedMeshPool : ThreadObjectPool<Mesh>
    {
      public int size;
    }

    private static List<SizedMeshPool> pool_;
    public List<Mesh> meshes;
    private Mesh buffer;


    public MultiPoolMeshHolder()
    {
      meshes = new List<Mesh>();
      buffer = new Mesh();

      // The buffer holds 16000 quads. Pools form two ladders, 128, 256 … 2560 and 800, 1600 …
      // 16000, so even a full buffer has a pool that fits it.
      var poolSize = 16000;
      var semiPoolsCount = 20;

      buffer.SetSize(poolSize);
      var pieceInc = poolSize / semiPoolsCount;

      var smallPieceSize = 128;



      // The pools are created only by the first instance; later instances reuse them.
      if (pool_ == null)
      {
        pool_ = new List<SizedMeshPool>();

        for (int i = 0; i < semiPoolsCount; i++)
        {
          SizedMeshPool semiPool = new SizedMeshPool();
          semiPool.size = smallPieceSize * (i + 1);
          pool_.Add(semiPool);
          semiPool.Release(semiPool.Get());
        }

        for (int i = 0; i < semiPoolsCount; i++)
        {
          SizedMeshPool semiPool = new SizedMeshPool();
          semiPool.size = pieceInc * (i + 1);
          pool_.Add(semiPool);
          semiPool.Release(semiPool.Get());
        }

        // Sorting ascending makes CloseBuffer's first match the smallest fit. The indices Release
        // uses are the ones assigned after this sort.
        pool_.Sort((a, b) => a.size.CompareTo(b.size));
      }
    }

    internal override Mesh GetMeshForOneQuad()
    {
      return GetMeshForQuads(1);
    }

    internal override Mesh GetMeshForQuads(int count)
    {
      // The buffer is closed before anything is written, so it always has room for count more
      // quads. For example, 15999 visible quads plus 2 exceeds 16000 and closes the buffer first.
      int countAfterPush = buffer.visibleQuadCount + count;

      if (countAfterPush > buffer.MaxQuadCount)
      {
        CloseBuffer();
      }

      return buffer;
    }

    public void CloseBuffer()
    {
      Mesh mesh = null;
      if (buffer.visibleQuadCount > 0)
      {
        for (int i = 0; i < pool_.Count; i++)
        {
          if (pool_[i].size >= buffer.visibleQuadCount)
          {
            mesh = pool_[i].Get();
            // Recorded so Release can hand the mesh back to this same pool.
            mesh.poolSizeIndex = i;

            // Only a mesh with no vertices is sized here, so reused meshes keep their existing
            // arrays.
            if (mesh.vertices == null)
            {
              mesh.SetSize(pool_[i].size);
            }
            break;
          }
        }

        buffer.CopyTo(mesh);
        meshes.Add(mesh);
        mesh.visibleQuadCount = buffer.visibleQuadCount;
        // The pooled mesh may be larger than the copied quads, so the tail past visibleQuadCount
        // is filled after the count is set.
        mesh.FillRestOfMeshWithVoid(false);
        // Resetting the count lets the same buffer collect the next batch.
        buffer.visibleQuadCount = 0;
      }
    }

    /// <summary>
    /// After this, the meshes belong to the pools again and the list is empty.
    /// </summary>
    public void Release()
    {
      for (int i = 0; i < meshes.Count; i++)
      {
        var mesh = meshes[i];
        pool_[mesh.poolSizeIndex].Release(mesh);
      }

      meshes.Clear();
    }
  }
}
