using UnityEngine;

/// <summary>
/// Holds the player's skinned mesh for other code to change.
/// </summary>
public class PlayerFrameHierarchy : MonoBehaviour
{
    /// <summary>
    /// Mesh с которым будем играться
    /// </summary>
    public SkinnedMeshRenderer meshRender;
}
