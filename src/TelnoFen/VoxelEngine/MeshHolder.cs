/*
 * Abstract supplier of target meshes for builders. SetMesh copies currentMesh_ into a Unity mesh,
 * so it needs currentMesh_ to have been set.
 */
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
  /// <summary>
  /// Holds mesh inside and proivides mesh for users
  /// </summary>
  public abstract class MeshHolder
  {
    protected Mesh currentMesh_;
    internal abstract Mesh GetMeshForOneQuad();
    internal abstract Mesh GetMeshForQuads(int count);

    protected MeshHolder()
    {
    }

    public void SetMesh(UnityEngine.Mesh mesh)
    {
      currentMesh_.FlushToUnity(mesh);
    }
  }
}
