/*
 * Holds an atlas prefab together with a texture and a material.
 */
using UnityEngine;

public class NGUIAtlasHolder
{
    public UIAtlas Prefab;

    public Texture2D Tex;
    public Material Mat;
}
