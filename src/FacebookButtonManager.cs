/*
 * Facebook login button that registers itself on GameController. Two frames after Start it hides
 * itself if the user is already on Facebook. A click, when no dialog is open, shows a loader,
 * subscribes GameController and initializes Facebook.
 */
using UnityEngine;
using System.Collections;

public class FacebookButtonManager : MonoBehaviour
{
	public void DisableButton()
	{
		NGUITools.SetActive(gameObject, false);
	}
	
	void Start()
	{
		GameController.Instance.facebookButton = this;
		StartCoroutine(InitDelay());
	}
	
	IEnumerator InitDelay()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		if(UserController.Instance.isFB)
		{
			NGUITools.SetActive(gameObject, false);
		}
	}
	
	void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		
		if(DialogsController.Instance.OpenedDialogs > 0) return;
		
		DialogsController.Instance.ShowLoader("");
		GameController.Instance.Subscribe();
		FacebookController.Instance.Initialize();
	}
}
