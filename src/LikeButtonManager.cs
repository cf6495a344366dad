/*
 * A map button that opens the game's Facebook page, built from Config.FACEBOOK_PAGE_ID, in the
 * system browser when clicked; DisableButton deactivates the whole button object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class LikeButtonManager : MonoBehaviour
{

    public void DisableButton()
    {
        NGUITools.SetActive(gameObject, false);
    }

    void Start()
    {
        StartCoroutine(InitDelay());
    }

    IEnumerator InitDelay()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
	}

    void OnClick()
    {
        string facebookPageId = Config.FACEBOOK_PAGE_ID;
        Application.OpenURL("http://www.facebook.com/" + facebookPageId);
    }
}
