/*
 * Toggles the Console component on the MapScene object, logging the mobile and Facebook ids when
 * it is enabled. If MapScene is not found, nothing happens.
 */
using UnityEngine;

public class DebugConsoleButton : MonoBehaviour
{
	#region buttons actions
	void OnClick()
	{
		GameObject scene = GameObject.Find("MapScene");
		if(scene != null)
		{
			if(scene.GetComponent<Console>().enabled)
			{
				scene.GetComponent<Console>().enabled = false;
			}
			else
			{
				scene.GetComponent<Console>().enabled = true;
				Debug.Log("your mobile [userId] is [" + UserController.Instance.mobileID + "]");
				Debug.Log("your FACEBOOK ID is [" + UserController.Instance.fbID + "]");
			}
		}
	}
	#endregion
}
