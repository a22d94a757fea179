/// <summary>
/// Relative anchor fractions for NGUI SetAnchor: 0 is the left or bottom edge, 0.5 the centre, and
/// 1 the right or top edge.
/// </summary>
public class NGUIAnchors
{
    public const float HorizontalCenter = 0.5f;

    public const float HorizontalLeft = 0.0f;

    public const float HorizontalRight = 1.0f;

    public const float VerticalBottom = 0.0f;

    public const float VerticalCenter = 0.5f;

    public const float VerticalTop = 1.0f;
}
