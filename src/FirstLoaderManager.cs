/*
 * Shows a device-specific splash background, only on first startup. If GameController is already
 * inited, the object deactivates. Otherwise it registers as firstLoader and sets the background
 * now and again at the end of the first frame. iOS names fill the screen in UI units. Android
 * names scale the texture to screenWidth, keeping its aspect ratio. Unrecognised names fall back
 * to the iPad texture and log a warning.
 */
using UnityEngine;
using System.Collections;

public class FirstLoaderManager : MonoBehaviour
{
	public UITexture background;
	public LoaderCapsuleManager loadingCapsule;
	
	public Texture iPad;
	public Texture iPad3;
	public Texture iPhone45;
	
	public Texture android1200;
	public Texture android800;
	public Texture android640;
	
	// Use this for initialization
	void Start ()
	{
		if(GameController.Instance.controllerInited)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}
		GameController.Instance.firstLoader = this;
		StartCoroutine(InitBackground());
	}
	
	private IEnumerator InitBackground()
	{
		SetBackground();
		yield return new WaitForEndOfFrame();
		// The second call recomputes sizes from whatever screen and GameController values hold
		// after the first frame.
		SetBackground();
	}
	
	private void SetBackground()
	{
		// Stays -1 in the iOS and default branches, where it is not used.
		float scale = -1;
		switch(retinaProAtlasController.realDeviceName)
		{
			case "iPhone@2x":
			background.mainTexture = iPhone45;
			// Screen pixels times pixelSize give UI units. A 640x1136 screen with pixelSize 1
			// gives 640x1136.
			background.width = Mathf.RoundToInt(Screen.width * GameController.Instance.pixelSize);
			background.height = Mathf.RoundToInt(Screen.height * GameController.Instance.pixelSize);
			break;
			case "iPad":
			background.mainTexture = iPad;
			background.width = Mathf.RoundToInt(Screen.width * GameController.Instance.pixelSize);
			background.height = Mathf.RoundToInt(Screen.height * GameController.Instance.pixelSize);
			break;
			case "iPad@2x":
			background.mainTexture = iPad3;
			background.width = Mathf.RoundToInt(Screen.width * GameController.Instance.pixelSize);
			background.height = Mathf.RoundToInt(Screen.height * GameController.Instance.pixelSize);
			break;
			case "android640":
			background.mainTexture = android640;
			// Example: with screenWidth 720 and a 640x1136 texture, the scale is 1.125, giving a
			// size of 720x1278.
			scale = GameController.Instance.screenWidth / (float)background.mainTexture.width;
			background.width = Mathf.RoundToInt(background.mainTexture.width * scale);
			background.height = Mathf.RoundToInt(background.mainTexture.height * scale);
			break;
			case "android800":
			background.mainTexture = android800;
			scale = GameController.Instance.screenWidth / (float)background.mainTexture.width;
			background.width = Mathf.RoundToInt(background.mainTexture.width * scale);
			background.height = Mathf.RoundToInt(background.mainTexture.height * scale);
			break;
			case "android1200":
			background.mainTexture = android1200;
			scale = GameController.Instance.screenWidth / (float)background.mainTexture.width;
			background.width = Mathf.RoundToInt(background.mainTexture.width * scale);
			background.height = Mathf.RoundToInt(background.mainTexture.height * scale);
			break;
		default:
			background.mainTexture = iPad;
			background.width = Mathf.RoundToInt(Screen.width * GameController.Instance.pixelSize);
			background.height = Mathf.RoundToInt(Screen.height * GameController.Instance.pixelSize);
			Debug.LogWarning("[FirstLoaderManager] [Start] WARNING! Device not recognized! Name is [" + retinaProAtlasController.currentDeviceName + "]");
			break;
		}
	}
}
