// Stand-in for NGUI's UISprite, UIAtlas and UISpriteData: a sprite widget naming a sprite of an
// atlas; an atlas is a list of named sprite rectangles (empty unless someone fills it).
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int width;
	public int height;
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	/// <summary>The sprite of that name, or null when the atlas has none.</summary>
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
			return null;
		foreach (var sprite in spriteList)
		{
			if (sprite != null && sprite.name == name)
				return sprite;
		}
		return null;
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas { get; set; }

	public string spriteName { get; set; }

	/// <summary>Sizes the widget to its sprite's pixel size when the atlas knows the sprite.</summary>
	public override void MakePixelPerfect()
	{
		UISpriteData sprite = atlas != null ? atlas.GetSprite(spriteName) : null;
		if (sprite == null)
			return;
		width = sprite.width;
		height = sprite.height;
	}
}
