using UnityEngine;

/// <summary>
/// Points where skin builds are set out for rendering.
/// </summary>
public class DefaultSkinSelectorHierarchy : MonoBehaviour
{
    /// <summary>
    /// Позиции где будут сложены билды для рендера
    /// </summary>
    public Transform[] positions;
}
