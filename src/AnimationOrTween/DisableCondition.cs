using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// What to do if the target game object ends up being disabled after a play event.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Signs match Direction: disable after playing in that direction.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
