/*
 * Closes the camp: it disables and hides the camp panel, hides this button, and shows the map
 * again.
 */
using UnityEngine;

public class CloseCampManager : MonoBehaviour 
{
	public UIPanel campPanel;
	public GameObject map;
	
	private void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_openClosePanel);

		GameController.Instance.UserActive();
		
		campPanel.enabled = false;
		NGUITools.SetActive(campPanel.gameObject, false);
		NGUITools.SetActive(gameObject, false);
		NGUITools.SetActive(map, true);
	}
}
