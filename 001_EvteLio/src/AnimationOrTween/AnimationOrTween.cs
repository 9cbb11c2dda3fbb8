/*
 * Animation and tween enums for play direction, when to disable after playing, whether to enable
 * before playing, and which input event triggers playback.
 */
namespace AnimationOrTween
{
	/// <summary>
	/// The values -1, 0 and 1 match DisableCondition's, so Reverse lines up with
	/// DisableAfterReverse and Forward with DisableAfterForward.
	/// </summary>
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1
	}

	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1
	}

	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay
	}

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
		OnSelectFalse
	}
}
