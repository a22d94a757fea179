/*
 * Base for per-voxel geometry builders. Subclasses implement Build to push quads into the holder
 * carried by a BoxData. ApplyTextureFlipRotation reorders a quad's four UV corners using a hash of
 * the voxel position and side. BuildSingleVoxel wraps one voxel in a pooled BoxData whose
 * single-mesh holder is sized by MaxQuadPerVoxel. It builds the voxel, returns the BoxData to the
 * pool and copies the result into a Unity mesh.
 */
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
  /// <summary>
  /// Determines what mesh will be placed in particular voxel
  /// </summary>
  public abstract class MeshBuilder
  {
    public bool needSides;
    public bool transparent;
    /// <summary>
    /// Shared by every builder. PushQuad enlarges each quad about its shift point by this fraction,
    /// so a unit edge becomes 1.001 and adjacent quads overlap slightly.
    /// </summary>
    public static float AdditionalScale = 0.001f;
    public Vector2 uvSize;
    protected bool RotationEnable = true;

    public MeshBuilder(Vector2 uvSize)
    {
      this.uvSize = uvSize;
    }

    public virtual int MaxQuadPerVoxel(VoxelData data)
    {
      return 6;
    }

    /// <summary>
    /// Builds meshes
    /// </summary>
    public void BuildByData(BoxData boxData)
    {
      Build(boxData);
    }

    public void BuildSingleVoxel(VoxelData data, UnityEngine.Mesh sharedMesh)
    {
      var mesh = new Mesh();
      // SingleMeshHolder returns this one mesh for every quad, so its capacity must cover every
      // quad Build pushes.
      mesh.SetSize(MaxQuadPerVoxel(data));

      var boxData = BoxDataPool.Get();
      // Clear resets offset, sides, colours and rotation left over from the pooled object's last
      // use; meshHolder and voxelData are set after it.
      boxData.Clear();
      boxData.meshHolder = new SingleMeshHolder(mesh);
      boxData.voxelData = data;

      Build(boxData);
      BoxDataPool.Release(boxData);
      mesh.FlushToUnity(sharedMesh);
    }

    protected abstract void Build(BoxData boxData);

    protected void ApplyTextureFlipRotation(BoxData boxData, QuadData quadData, byte side = 0)
    {
      if (!RotationEnable)
        return;
      TextureUV txtUV = boxData.voxelData.TexUVs[side];

      Vector2 uvLT = quadData.uv[0];
      Vector2 uvRT = quadData.uv[1];
      Vector2 uvRB = quadData.uv[2];
      Vector2 uvLB = quadData.uv[3];

      // The hash is fixed per position and side, so rebuilding a voxel gives the same flips every
      // time. Bit 0 gates FlipX, bit 1 gates FlipY and bit 2 gates rotation.
      var rnd = noise3(boxData.x, boxData.y, boxData.z) ^ ChaosRing(boxData.x) ^ ChaosRing(boxData.y) ^ ChaosRing(boxData.z) ^ side;
      rnd = ChaosRing(rnd) ^ ChaosRing(rnd >> 1);

      Vector2 tmp;

      if (txtUV.FlipX && (rnd & 1) == 0)
      {
        tmp = uvLT;
        uvLT = uvRT;
        uvRT = tmp;

        tmp = uvRB;
        uvRB = uvLB;
        uvLB = tmp;
      }

      if (txtUV.FlipY && (rnd & 2) == 0)
      {
        tmp = uvLT;
        uvLT = uvLB;
        uvLB = tmp;

        tmp = uvRT;
        uvRT = uvRB;
        uvRB = tmp;
      }

      if (txtUV.Rotate && (rnd & 4) == 0)
      {
        // Gives 0, 1 or 2 corner shifts; for example rnd 40 gives 40 >> 3 = 5 and 5 % 3 = 2. A
        // negative rnd yields a non-positive remainder, so the loop then does nothing.
        var times = (rnd >> 3) % 3;

        for (int i = 0; i < times; i++)
        {
          tmp = uvLT;
          uvLT = uvRT;
          uvRT = uvRB;
          uvRB = uvLB;
          uvLB = tmp;
        }
      }

      quadData.uv[0] = uvLT;
      quadData.uv[1] = uvRT;
      quadData.uv[2] = uvRB;
      quadData.uv[3] = uvLB;
    }

    private int ChaosRing(int i) => i ^ (i >> 2) ^ (i >> 4) ^ (i >> 8) ^ (i >> 10);

    static int next(int x) => x * 1103515245 + 12345;
    static int noise3(int x, int y, int z) => next(next(next(x) ^ y) ^ z);

    private void RotateInverse(byte rotor, bool[] sides)
    {
    }
  }
}
