/*
 * Runs in the loading step. It adds the scene named in GameController on top of the current one.
 * If a DialogsPanel exists, it also removes that panel's audio listener, makes the loader backdrop
 * fully opaque, and destroys the old root at the end of the frame.
 */
using UnityEngine;
using System.Collections;

public class LoadingManager : MonoBehaviour
{
	private GameObject dialogs;
	
	private void Start()
	{
		Application.LoadLevelAdditive(GameController.Instance.loadLevelName);
		SetBackAlpha();
	}
	
	private void SetBackAlpha()
	{
		dialogs = GameObject.Find("DialogsPanel");
		
		if(dialogs != null)
		{
			Dialogs d = dialogs.GetComponent<Dialogs>();
			
			if(d != null)
			{
				Destroy(d.audioListener);
				LoaderManager loader =  d.loader.GetComponent<LoaderManager>();
				
				if(loader != null)
				{
					loader.backtone.alpha = 1;
				}
				else
				{
					Debug.LogError("[LoadingManager] [SetBackAlpha] cannot find in 'LoaderManager'");
				}
				
				UDebug.LogWarning(">>>>>>>>>>>>>>>>>>>>> d.root.name = " + d.root.name);
				StartCoroutine(DestroyOldRoot(d.root));
			}
		}
	}
	
	private IEnumerator DestroyOldRoot(GameObject root)
	{
		yield return new WaitForEndOfFrame();
		Destroy(root);
	}
}
