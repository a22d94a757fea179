/*
 * References to the list window's grid and its background sprite.
 */
using UnityEngine;

public class UIWindowWithListHierarchy : MonoBehaviour
{
    public UIGrid grid;
    public UISprite background;
}
