using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Whether the animations play forward, backwards, or are toggled between the two each time.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Negative means backwards, so the sign gives the play direction.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1
	}
}
