/*
 * Holds a FinishLevelDialog reference, and its click handler has an empty body.
 */
using UnityEngine;

public class ContinueButtonManager : MonoBehaviour
{
	public FinishLevelDialog finishLevelDialog;
	
	#region buttons actions
	void OnClick()
	{
	}
	#endregion
}
