/*
 * Restarts the game: clears the finished-level status and the controller-inited flag, destroys any
 * Controllers object, then loads StartScene.
 */
using UnityEngine;

public class ReloadButtonManager : MonoBehaviour
{
	private void OnClick()
	{
		GameController.Instance.levelFinishedStatus = string.Empty;
		GameController.Instance.controllerInited = false;
		GameObject controllers = GameObject.Find("Controllers");
		if (controllers != null)
		{
			Destroy(controllers);
		}
		Application.LoadLevel("StartScene");
	}
}
