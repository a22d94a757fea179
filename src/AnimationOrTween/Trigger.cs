/*
 * Lists the input events that can start a tween; the members take implicit values 0 to 13 in
 * declaration order.
 */
namespace AnimationOrTween
{
	/// <summary>
	/// When a Tween should be processed can be controlled via this enum.
	/// </summary>

	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
}
