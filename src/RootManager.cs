/*
 * Keeps a root object across scene loads and enables its camera one frame after Start. Once the
 * loaded scene name differs from currentSceneName, it destroys itself at the end of that frame.
 */
using UnityEngine;
using System.Collections;

public class RootManager : MonoBehaviour
{
	public Camera mainCamera;
	
	public string	currentSceneName;
	
	private void Start()
	{
		DontDestroyOnLoad(gameObject);
		
		StartCoroutine(EnableCamera());
	}
	
	private IEnumerator EnableCamera()
	{
		yield return new WaitForEndOfFrame();
		mainCamera.enabled = true;
	}
	
	private void Update()
	{
		if(Application.loadedLevelName != currentSceneName)
		{
			currentSceneName = Application.loadedLevelName;
			StartCoroutine(Destroy());
		}
	}
	
	private IEnumerator Destroy()
	{
		yield return new WaitForEndOfFrame();
		DestroyImmediate(gameObject);
	}
}
