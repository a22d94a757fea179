/*
 * Holds per-voxel and per-quad scratch data in shared pools, plus the code that writes quads into
 * meshes. A builder fills a BoxData with position, rotation, visible sides and per-side colours.
 * It then fills pooled QuadData objects with corner positions, UVs and colours and passes each one
 * to PushQuad. PushQuad transforms the corners, appends four vertices and two triangles to the
 * holder's mesh, and returns the QuadData to its pool. StairBuilder forms a staircase from split
 * faces, and each pair of halves shares one texture rectangle.
 */
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
  public class BoxDataPool
  {
    /// <summary>
    /// Objects come back from the pool with their old fields, which is why BuildSingleVoxel calls
    /// Clear right after Get.
    /// </summary>
    static ThreadObjectPool<BoxData> instance = new ThreadObjectPool<BoxData>();

    public static BoxData Get()
    {
      return instance.Get();
    }

    public static void Release(BoxData data)
    {
      instance.Release(data);
    }
  }

  public class QuadDataPool
  {
    /// <summary>
    /// PushQuad releases each QuadData itself, so a builder must take a fresh one for every quad
    /// and not touch a pushed one.
    /// </summary>
    static ThreadObjectPool<QuadData> instance = new ThreadObjectPool<QuadData>();
    public static QuadData Get()
    {
      return instance.Get();
    }

    public static void Release(QuadData data)
    {
      instance.Release(data);
    }
  }

  public class BoxData
  {
    public MeshHolder meshHolder;
    public VoxelData voxelData;
    /// <summary>
    /// A non-zero value makes PushQuad apply rotor to normals and corners. Only TryRotate
    /// recomputes rotor from this value.
    /// </summary>
    public byte rotation = 0;
    public Quaternion rotor;
    public Vector3 offset;
    public int x, y, z;
    /// <summary>
    /// Indexed by the side numbers StairBuilder uses, from 0 in MakeSidePX to 5 in MakeSideNZ; true
    /// means that face is built.
    /// </summary>
    public bool[] sides;
    public Color[] colors;

    public BoxData()
    {
      sides = new bool[6];
      colors = new Color[7];
      Clear();
    }

    internal void SetOffset(int x, int y, int z)
    {
      this.x = x;
      this.y = y;
      this.z = z;
      offset = new Vector3(x, y, z);
    }

    /// <summary>
    /// Run after rotation is set and before building. The sides and colors arrays are replaced by
    /// whatever ArrayRotator returns, so references taken earlier may no longer be the arrays
    /// BoxData holds.
    /// </summary>
    internal void TryRotate()
    {
      rotor = VoxelMath.GetRotation(rotation);
      if (sides != null)
        sides = ArrayRotator<bool>.Rotate(rotation, sides);
      if (colors != null)
        colors = ArrayRotator<Color>.Rotate(rotation, colors);
    }

    internal void SetOffset(VoxelKey voxelKey)
    {
      SetOffset(voxelKey.x, voxelKey.y, voxelKey.z);
    }

    /// <summary>
    /// Resets to an unrotated, white voxel at the origin with all six sides visible. meshHolder and
    /// voxelData are left as they were.
    /// </summary>
    internal void Clear()
    {
      SetOffset(0, 0, 0);

      for (int i = 0; i < sides.Length; i++)
        sides[i] = true;

      for (int i = 0; i < colors.Length; i++)
        colors[i] = Color.white;
      rotation = 0;
      rotor = Quaternion.identity;
    }
  }

  public class QuadData
  {
    public Vector3 size;
    public Vector3 shift;
    public Vector3 normal;
    public Color32[] colors;
    public Vector2[] uv;
    public Vector3[] vertices;
    public Color mainColor;

    /// <summary>
    /// shift is the point (0.5, 0.5, 0.5) about which PushQuad scales and rotates corners; a size
    /// of one leaves positions unscaled.
    /// </summary>
    public QuadData()
    {
      size = Vector3.one;
      shift = size * 0.5f;

      vertices = new Vector3[4];
      uv = new Vector2[4];
      colors = new Color32[4];
    }

    /// <summary>
    /// Each Color is converted implicitly to Color32, so its components become bytes from 0 to 255.
    /// </summary>
    public void SetColors(Color color)
    {
      colors[0] = color;
      colors[1] = color;
      colors[2] = color;
      colors[3] = color;
    }
  }

  public class QuadBuilder
  {
    /// <summary>
    /// Appends one quad at position visibleQuadCount: four vertices starting at count*4 and six
    /// triangle indices starting at count*6. For example, with count 2 it writes vertices 8 to 11
    /// and triangle slots 12 to 17.
    /// </summary>
    public static void PushQuad(BoxData boxData, QuadData data)
    {
      // For a pooled holder this call may close a full buffer first and return it emptied.
      Mesh mesh = boxData.meshHolder.GetMeshForOneQuad();

      int vertInd = mesh.visibleQuadCount * 4;
      int trisInd = mesh.visibleQuadCount * 6;
      Vector3 vertex;
      Vector3 normal = boxData.rotation > 0 ? boxData.rotor * data.normal : data.normal;

      for (int i = 0; i < 4; i++)
      {
        // Each corner is moved relative to shift, rotated, enlarged and moved back, then offset to
        // the voxel. For example, corner (1,1,0) without rotation gives (0.5,0.5,-0.5)*1.001 + 0.5
        // = (1.0005, 1.0005, -0.0005) before the offset.
        if (boxData.rotation > 0)
          vertex = boxData.rotor * (data.vertices[i] - data.shift) * (1 + MeshBuilder.AdditionalScale) + data.shift + boxData.offset;
        else
          vertex = (data.vertices[i] - data.shift) * (1 + MeshBuilder.AdditionalScale) + data.shift + boxData.offset;

        // Scale is applied after the voxel offset is added, so it scales the voxel's position as
        // well as the quad.
        vertex = Vector3.Scale(vertex, data.size);
        mesh.vertices[vertInd + i] = vertex;
        mesh.normals[vertInd + i] = normal;
        mesh.colors[vertInd + i] = data.colors[i];
        mesh.uv[vertInd + i] = data.uv[i];
      }

      // Triangles 3-1-0 and 3-2-1 share the 3–1 diagonal. Their winding sets which way the face
      // points, so builders must list corners in a consistent order.
      mesh.triangles[trisInd] = 3 + vertInd;
      mesh.triangles[trisInd + 1] = 1 + vertInd;
      mesh.triangles[trisInd + 2] = 0 + vertInd;
      mesh.triangles[trisInd + 3] = 3 + vertInd;
      mesh.triangles[trisInd + 4] = 2 + vertInd;
      mesh.triangles[trisInd + 5] = 1 + vertInd;

      mesh.visibleQuadCount++;
      QuadDataPool.Release(data);
    }
  }

  public class SlabBuilder : AdjustableBuilder
  {
    public SlabBuilder(Vector2 uvSize) : base(uvSize)
    {
    }
  }


  public class StairBuilder : BoxBuilder
  {
    public StairBuilder(Vector2 uvSize) : base(uvSize)
    {
      transparent = true;
    }

    /// <summary>
    /// Upper bound that sizes the single-voxel mesh. NX, PY, PZ and NZ each push up to two quads,
    /// and PX and NY go through BuildBoxQuad.
    /// </summary>
    public override int MaxQuadPerVoxel(VoxelData data)
    {
      return 10;
    }

    /// <summary>
    /// Call order fixes the order of quads in the mesh. Each side checks its own flag, but NX and
    /// PY always emit one quad that lies inside the block's bounds.
    /// </summary>
    protected override void Build(BoxData boxData)
    {
      MakeSidePX(boxData);
      MakeSideNX(boxData);
      MakeSidePY(boxData);
      MakeSideNY(boxData);
      MakeSidePZ(boxData);
      MakeSideNZ(boxData);
    }

    private void MakeSidePX(BoxData boxData)
    {
      byte side = 0;

      if (boxData.sides[side])
      {
        BuildBoxQuad(boxData, side);
      }
    }
    private void MakeSideNX(BoxData boxData)
    {
      byte side = 1;

      TextureUV txtUV = boxData.voxelData.TexUVs[side];

      QuadData quadData = QuadDataPool.Get();
      CalcUVOffset(quadData.uv, txtUV);

      Vector2 uvLT = quadData.uv[0];
      Vector2 uvRT = quadData.uv[1];
      Vector2 uvRB = quadData.uv[2];
      Vector2 uvLB = quadData.uv[3];

      // Midpoints of the right and left UV edges split the texture in half. For example, with LT
      // (0,1), RT (1,1), RB (1,0) and LB (0,0), CR is (1,0.5) and CL is (0,0.5). The upper half
      // goes on the riser and the lower half on the outer face.
      Vector2 uvCR = (uvRT + uvRB) / 2;
      Vector2 uvCL = (uvLT + uvLB) / 2;

      quadData.SetColors(boxData.colors[side]);

      quadData.uv[0] = uvLT;
      quadData.uv[1] = uvRT;
      quadData.uv[2] = uvCR;
      quadData.uv[3] = uvCL;

      // The riser sits on the plane x = 0.5 for y from 0.5 to 1, inside the block.
      quadData.vertices[0] = new Vector3(0.5f, 1, 0);
      quadData.vertices[1] = new Vector3(0.5f, 1, 1);
      quadData.vertices[2] = new Vector3(0.5f, 0.5f, 1);
      quadData.vertices[3] = new Vector3(0.5f, 0.5f, 0);
      quadData.normal = normalesBySide_[side];

      QuadBuilder.PushQuad(boxData, quadData);

      // Only the lower outer face at x = 0 depends on the side flag.
      if (boxData.sides[side])
      {
        quadData = QuadDataPool.Get();
        quadData.SetColors(boxData.colors[side]);
        quadData.uv[0] = uvCL;
        quadData.uv[1] = uvCR;
        quadData.uv[2] = uvRB;
        quadData.uv[3] = uvLB;

        quadData.vertices[0] = new Vector3(0f, 0.5f, 0);
        quadData.vertices[1] = new Vector3(0f, 0.5f, 1);
        quadData.vertices[2] = new Vector3(0f, 0f, 1);
        quadData.vertices[3] = new Vector3(0f, 0f, 0);
        quadData.normal = normalesBySide_[side];

        QuadBuilder.PushQuad(boxData, quadData);
      }
    }

    private void MakeSidePY(BoxData boxData)
    {
      byte side = 2;

      TextureUV txtUV = boxData.voxelData.TexUVs[side];

      QuadData quadData = QuadDataPool.Get();
      CalcUVOffset(quadData.uv, txtUV);

      // The flip is applied before the corners are read, so both treads share one permuted
      // texture.
      ApplyTextureFlipRotation(boxData, quadData, side);

      Vector2 uvLT = quadData.uv[0];
      Vector2 uvRT = quadData.uv[1];
      Vector2 uvRB = quadData.uv[2];
      Vector2 uvLB = quadData.uv[3];

      Vector2 uvCL = (uvLB + uvLT) / 2;
      Vector2 uvCR = (uvRT + uvRB) / 2;

      quadData.SetColors(boxData.colors[side]);

      // The lower tread at y = 0.5, spanning x 0 to 0.5, takes the lower half of the texture; the
      // upper tread takes the upper half.
      quadData.uv[0] = uvLB;
      quadData.uv[1] = uvCL;
      quadData.uv[2] = uvCR;
      quadData.uv[3] = uvRB;

      quadData.vertices[0] = new Vector3(0, 0.5f, 0);
      quadData.vertices[1] = new Vector3(0.5f, 0.5f, 0);
      quadData.vertices[2] = new Vector3(0.5f, 0.5f, 1);
      quadData.vertices[3] = new Vector3(0, 0.5f, 1);
      quadData.normal = normalesBySide_[side];

      QuadBuilder.PushQuad(boxData, quadData);

      // Only the tread at y = 1, which lies on the block's boundary, is gated by the flag.
      if (boxData.sides[side])
      {
        quadData = QuadDataPool.Get();
        quadData.mainColor = boxData.colors[side];
        quadData.SetColors(boxData.colors[side]);
        quadData.uv[0] = uvCL;
        quadData.uv[1] = uvLT;
        quadData.uv[2] = uvRT;
        quadData.uv[3] = uvCR;

        quadData.vertices[0] = new Vector3(0.5f, 1, 0);
        quadData.vertices[1] = new Vector3(1, 1, 0);
        quadData.vertices[2] = new Vector3(1, 1, 1);
        quadData.vertices[3] = new Vector3(0.5f, 1, 1);
        quadData.normal = normalesBySide_[side];

        QuadBuilder.PushQuad(boxData, quadData);
      }
    }
    private void MakeSideNY(BoxData boxData)
    {
      byte side = 3;

      if (boxData.sides[side])
      {
        BuildBoxQuad(boxData, side);
      }
    }

    private void MakeSidePZ(BoxData boxData)
    {
      byte side = 4;

      if (boxData.sides[side])
      {
        TextureUV txtUV = boxData.voxelData.TexUVs[side];

        QuadData quadData = QuadDataPool.Get();
        CalcUVOffset(quadData.uv, txtUV);
        ApplyTextureFlipRotation(boxData, quadData, side);

        Vector2 uvLT = quadData.uv[0];
        Vector2 uvRT = quadData.uv[1];
        Vector2 uvRB = quadData.uv[2];
        Vector2 uvLB = quadData.uv[3];

        quadData.SetColors(boxData.colors[side]);
        // The face at z = 1 is an L shape: a full-width strip for y 0 to 0.5, plus a square for x
        // 0.5 to 1 and y 0.5 to 1. Each piece is mapped onto its matching region of one texture.
        quadData.vertices[0] = new Vector3(0, 0.5f, 1);
        quadData.vertices[1] = new Vector3(1, 0.5f, 1);
        quadData.vertices[2] = new Vector3(1, 0, 1);
        quadData.vertices[3] = new Vector3(0, 0, 1);

        quadData.uv[0] = (uvLT + uvLB) / 2;
        quadData.uv[1] = (uvRT + uvRB) / 2;
        quadData.uv[2] = uvRB;
        quadData.uv[3] = uvLB;

        quadData.normal = normalesBySide_[side];
        QuadBuilder.PushQuad(boxData, quadData);

        quadData = QuadDataPool.Get();
        quadData.mainColor = boxData.colors[side];
        quadData.SetColors(boxData.colors[side]);
        quadData.vertices[0] = new Vector3(0.5f, 1, 1);
        quadData.vertices[1] = new Vector3(1, 1, 1);
        quadData.vertices[2] = new Vector3(1, 0.5f, 1);
        quadData.vertices[3] = new Vector3(0.5f, 0.5f, 1);

        quadData.uv[0] = (uvLT + uvRT) / 2;
        quadData.uv[1] = uvRT;
        quadData.uv[2] = (uvRB + uvRT) / 2;
        // The average of all four corners is the texture's centre, matching the square's corner at
        // (0.5, 0.5); with unit corners it is (0.5, 0.5).
        quadData.uv[3] = (uvLT + uvRT + uvRB + uvLB) / 4;

        quadData.normal = normalesBySide_[side];
        QuadBuilder.PushQuad(boxData, quadData);
      }
    }

    private void MakeSideNZ(BoxData boxData)
    {
      byte side = 5;

      if (boxData.sides[side])
      {
        TextureUV txtUV = boxData.voxelData.TexUVs[side];

        QuadData quadData = QuadDataPool.Get();
        CalcUVOffset(quadData.uv, txtUV);
        ApplyTextureFlipRotation(boxData, quadData, side);

        Vector2 uvLT = quadData.uv[0];
        Vector2 uvRT = quadData.uv[1];
        Vector2 uvRB = quadData.uv[2];
        Vector2 uvLB = quadData.uv[3];

        quadData.SetColors(boxData.colors[side]);
        // This mirrors the +Z face at z = 0. Corners run from x = 1 to x = 0, so the square for x
        // 0.5 to 1 takes the texture's upper-left quarter.
        quadData.vertices[0] = new Vector3(1, 0.5f, 0);
        quadData.vertices[1] = new Vector3(0, 0.5f, 0);
        quadData.vertices[2] = new Vector3(0, 0, 0);
        quadData.vertices[3] = new Vector3(1, 0, 0);

        quadData.uv[0] = (uvLT + uvLB) / 2;
        quadData.uv[1] = (uvRT + uvRB) / 2;
        quadData.uv[2] = uvRB;
        quadData.uv[3] = uvLB;

        quadData.normal = normalesBySide_[side];
        QuadBuilder.PushQuad(boxData, quadData);

        quadData = QuadDataPool.Get();
        quadData.mainColor = boxData.colors[side];
        quadData.SetColors(boxData.colors[side]);
        quadData.vertices[0] = new Vector3(1, 1, 0);
        quadData.vertices[1] = new Vector3(0.5f, 1, 0);
        quadData.vertices[2] = new Vector3(0.5f, 0.5f, 0);
        quadData.vertices[3] = new Vector3(1, 0.5f, 0);

        quadData.uv[0] = uvLT;
        quadData.uv[1] = (uvLT + uvRT) / 2;
        quadData.uv[2] = (uvLT + uvRT + uvRB + uvLB) / 4;
        quadData.uv[3] = (uvLT + uvLB) / 2;

        quadData.normal = normalesBySide_[side];
        QuadBuilder.PushQuad(boxData, quadData);
      }
    }
  }
}
