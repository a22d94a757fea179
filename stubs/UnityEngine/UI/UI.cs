// Stand-ins for uGUI (UnityEngine.UI) Text and Outline, and the Canvas they are drawn in:
// components that keep their settings; a GameObject that gets a Graphic or a Canvas gets a
// RectTransform. Nothing is drawn.
namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UnityEngine.EventSystems.UIBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; }
	}

	public abstract class BaseMeshEffect : UnityEngine.EventSystems.UIBehaviour
	{
	}

	public class Shadow : BaseMeshEffect
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
	}

	public class Outline : Shadow
	{
	}
}

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperRight = 2
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
	}

	public enum RenderMode
	{
		ScreenSpaceOverlay = 0
	}
}
