using System;

namespace HTTP
{
	/// <summary>
	/// Delegate used when the contents of a response change.
	/// </summary>

	public delegate void ContentsChangedDelegate ();

	/// <summary>
	/// The request's state.
	/// </summary>

	public enum RequestState
	{
		/// <summary>
		/// A request moves from Waiting to Reading, then Done.
		/// </summary>
		Waiting,
		Reading,
		Done,
	}
}
