/*
 * Maps chunks to renderers by Index3D. A renderer is taken from a pool on first use and returned
 * on Release, and changes to the map happen under a lock on the dictionary. RenderAndFlushSync
 * runs one chunk's whole cycle in a single call: it moves the chunk through its render states,
 * renders, flushes, then releases the renderer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
  /// <summary>
  /// Manages the renderers
  /// </summary>
  public class VoxelChunkRenderManager
  {
    VoxelManagerSettings settings_;
    Dictionary<int, VoxelChunkRenderer> renderers_;
    public ThreadObjectPool<VoxelChunkRenderer> pool;
    private int maxRenderersCount = 4;

    public VoxelChunkRenderManager()
    {
      renderers_ = new Dictionary<int, VoxelChunkRenderer>();
      pool = new ThreadObjectPool<VoxelChunkRenderer>();
    }

    public void Flush(VoxelChunk chunk)
    {
      VoxelChunkRenderer renderer = GetRenderer(chunk);
      renderer.Flush();
    }

    public bool HasRenderer(VoxelChunk chunk)
    {
      lock (renderers_)
      {
        return renderers_.ContainsKey(chunk.Index3D);
      }
    }

    public bool TryAddRenderer(VoxelChunk chunk)
    {
      lock (renderers_)
      {
        // With the default of 4, a fifth renderer is refused.
        if (renderers_.Count >= maxRenderersCount)
          return false;

        GetRenderer(chunk);
        return true;
      }
    }

    private bool TryGetRenderer(int index3D, out VoxelChunkRenderer renderer)
    {
      lock (renderers_)
      {
        return renderers_.TryGetValue(index3D, out renderer);
      }
    }

    internal void Release(VoxelChunk chunk)
    {
      lock (renderers_)
      {
        if (renderers_.TryGetValue(chunk.Index3D, out VoxelChunkRenderer renderer))
        {
          // The renderer releases its chunk data before going back to the pool, so the next Assign
          // starts from a released renderer.
          renderer.Release();

          renderers_.Remove(chunk.Index3D);
          pool.Release(renderer);
        }
      }
    }

    private VoxelChunkRenderer GetRenderer(VoxelChunk chunk)
    {
      VoxelChunkRenderer renderer;

      lock (renderers_)
      {
        // Locks are re-entrant for the same thread, so TryGetRenderer's own lock does not block
        // here.
        if (!TryGetRenderer(chunk.Index3D, out renderer))
        {
          // The renderer is stored and assigned while the lock is held, so two threads cannot
          // create two renderers for one index.
          renderer = pool.Get();
          renderers_[chunk.Index3D] = renderer;
          renderer.Assign(chunk);
        }
      }

      return renderer;
    }

    internal void Render(VoxelChunk chunk)
    {
      VoxelChunkRenderer renderer = GetRenderer(chunk);
      renderer.Render();
    }

    internal void RenderAndFlushSync(VoxelChunk chunk)
    {
      // States are advanced in this fixed order before rendering; RendererFlush is set only after
      // the flush.
      chunk.UpdateState(ChunkState.RendererIsOnMainThreadRenderStage);
      chunk.UpdateState(ChunkState.RendererFilling);
      chunk.UpdateState(ChunkState.RendererWaitForFlush);

      VoxelChunkRenderer renderer = GetRenderer(chunk);
      renderer.Render();
      renderer.Flush();

      chunk.UpdateState(ChunkState.RendererFlush);
      Release(chunk);
    }
  }
}
