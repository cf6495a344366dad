/*
 * Closes the settings dialog immediately. If no language was ever saved, it first stores English
 * and, on the start scene, starts the game.
 */
using UnityEngine;

public class CloseSettingsManager : MonoBehaviour {

	public GameObject dialog;
	
	private void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		
		// game cannot start with no language.
		if (!PlayerPrefs.HasKey("language"))
		{
			var key = "en";
			GameController.localeLang = key;
			PlayerPrefs.SetString("language", key);

			// GameController.languages maps a saved key to the name that Localization expects.
			Localization.language = GameController.languages[key];

			if(Application.loadedLevelName == "StartScene")
			{
				GameController.Instance.InitGame();
			}
		}
		
		GameController.Instance.UserActive();
		
		DialogsController.Instance.CloseImmediately(dialog);
	}
}
