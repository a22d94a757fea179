/*
 * Value key that pairs a quad count with an id. Two MeshIDs are equal only when both fields match.
 */
using System;
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
  public struct MeshID : IEquatable<MeshID>
  {
    public MeshID(int quadCount, int uniqueID)
    {
      this.quadCount = quadCount;
      this.uniqueID = uniqueID;
    }

    public int quadCount;
    public int uniqueID;

    public bool Equals(MeshID other)
    {
      return quadCount == other.quadCount && uniqueID == other.uniqueID;
    }
  }
}
