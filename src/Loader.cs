/*
 * Sets up each scene. Start picks the scene type from this object's name and records it in the
 * shared GameController, then hands over the top panel. The panel is shown when the controller is
 * already set up or a level result is pending. On the map that result is cleared after two
 * seconds. In the level scene the level starts once a play area exists.
 */
using UnityEngine;
using System.Collections;

public class Loader : MonoBehaviour
{
	public GameObject topPanel;
	
	public UIFont[] fonts;
	
	/// <summary>
	/// The sizesInited flag makes screen measuring and Initialize run only on the first scene that
	/// reaches here, not on later loads.
	/// </summary>
	private void MakePixelPerfect() 
	{
		if(!GameController.Instance.sizesInited)
		{
			GameController.Instance.GetCurrentScreenHeight();
			GameController.Instance.sizesInited = true;
			StartCoroutine(GameController.Instance.Initialize());
		}
	}
	
	// Use this for initialization
	private void Start () 
	{
		GameObject controllersPrefab = GameObject.Find("Controllers");
		if(controllersPrefab == null)
		{
			Debug.LogError("GameObject [Controllers] NOT FOUND! Bug!");
		}
		
		GameController.Instance.sceneName = "map";
		GameController.Instance.startingLevel = false;
		
		// Any name other than the three checked below keeps the default "map" scene type.
		if(gameObject.name == "PromoScene")
		{
			GameController.Instance.sceneName = "promo";
		}
		
		if(gameObject.name == "LevelScene")
		{
			GameController.Instance.sceneName = "level";
			StartCoroutine(StartLevel());
		}
		
		if(gameObject.name == "StartScene")
		{
			GameController.Instance.sceneName = "start";
		}
		
		GameController.Instance.topPanel = topPanel;
		
		if(GameController.Instance.controllerInited)
		{
			if(topPanel != null)
			{
				NGUITools.SetActive(topPanel, true);
			}
		}
		else
		{
			//если выходим из уровня, то в статусе сидит результат
			//если меняем сцену, то статус сбрасываем
			if(!string.IsNullOrEmpty(GameController.Instance.levelFinishedStatus))
			{
				GameController.Instance.controllerInited = true;
				if(topPanel != null)
				{
					NGUITools.SetActive(topPanel, true);
				}
			}
		}
		
		// This does nothing outside the map, so the level result survives in the other scenes.
		StartCoroutine(ResetLevelFinishedStatus());
		MakePixelPerfect();
	}
	
	private IEnumerator ResetLevelFinishedStatus()
	{
		if(GameController.Instance.sceneName == "map")
		{
			yield return new WaitForSeconds(2);
			GameController.Instance.levelFinishedStatus = string.Empty;
		}
	}
	
	private IEnumerator StartLevel()
	{
		// Polls once per frame until the level controller has a play area, then waits two more
		// frames before starting the level.
		do
		{
			yield return new WaitForEndOfFrame();
		}
		while(GameLevelController.Instance.playArea == null);
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		GameLevelController.Instance.StartLevel();
	}
}
