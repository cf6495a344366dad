/*
 * A click writes 0 to the saved "isFB" flag and clears the user's Facebook id.
 */
using UnityEngine;

public class DebugFBlogoutButton : MonoBehaviour
{
	#region buttons actions
	void OnClick()
	{
		Debug.Log("[DebugFBlogoutButton] DO LOGOUT");
		PlayerPrefs.SetInt("isFB",0);
		UserController.Instance.fbID = string.Empty;
	}
	#endregion
}
