/*
 * Two frames after start, sets the top panel sprite's width to 1.05 × screen width × pixelSize.
 */
using UnityEngine;
using System.Collections;

public class TopPanelManager : MonoBehaviour {

	public UISprite topPanelSprite;

	void Start () {
		StartCoroutine(InitPanel());		
	}
	
	private IEnumerator InitPanel() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		topPanelSprite.width = Mathf.RoundToInt(Screen.width * GameController.Instance.pixelSize * 1.05f);
	}
}
