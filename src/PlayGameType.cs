/// <summary>
/// Game play phases: start, then finish with success or with failure.
/// </summary>
public enum PlayGameType
{
	Start,
	FinishSuccess,
	FinishFailure
}
