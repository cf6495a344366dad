/*
 * Button that, when clicked, asks the Android plugin to show a review request with a fixed title
 * and message; DisableButton deactivates the button's object.
 */
using System.Collections;
using UnityEngine;

public class RateButtonManager : MonoBehaviour
{
	public void DisableButton()
	{
		NGUITools.SetActive(base.gameObject, false);
	}

	private void Start()
	{
		StartCoroutine(InitDelay());
	}

	private IEnumerator InitDelay()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
	}

	private void OnClick()
	{
		string title = "Do you like CrystalIsland?";
		string message = "If you enjoy our mobile game, please rate it and help us make it better!";
		EtceteraAndroid.askForReviewNow(title, message, false);
	}
}
