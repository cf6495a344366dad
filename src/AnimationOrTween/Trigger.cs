using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// What action will initiate the animation in the PlayTween script.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// Stored by position, so a new trigger must go after the last one.
		/// </summary>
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
