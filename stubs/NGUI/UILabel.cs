// Stand-in for NGUI's UILabel: a widget that keeps its text, alignment and font.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string text_ = "";

	public string text
	{
		get { return text_; }
		set { text_ = value ?? ""; }
	}

	public NGUIText.Alignment alignment { get; set; }

	public Font trueTypeFont { get; set; }
}
