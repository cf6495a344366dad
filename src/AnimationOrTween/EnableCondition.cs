using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// What to do if the target game object is disabled when an event fires.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// Chooses how a disabled target is handled when an event fires.
		/// </summary>
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}
}
