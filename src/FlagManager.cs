/*
 * One language button in the settings dialog. Init labels and scales it, InitColor shows the
 * current language in white and the others in yellow, and a click switches the game language and
 * closes the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlagManager : MonoBehaviour 
{
	public UITexture texture;
	public UILocalize title;
	public string language;
	private SettingsDialogNew dialog;
	
	public void Init(SettingsDialogNew sdialog)
	{
		dialog = sdialog;
		
		float mult = GameController.Instance.dialogsMulty;
		this.texture.transform.localScale *= 1 * mult;
		
		this.title.key = "Dialogs.Settings.Language." + language;
		this.title.Localize();
	}
	
	public void InitColor()
	{
		UILabel titleLabel = this.title.gameObject.GetComponent<UILabel>();
		if(Localization.language == this.language) {
			titleLabel.color = Color.white;
		}
		else {
			titleLabel.color = Color.yellow;
		}
	}
	
	private void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		
		string locale = string.Empty;
		// Only a language that is a key of GameController.languages is accepted; an unknown one
		// logs an error and changes nothing.
		foreach(KeyValuePair<string, string> item in GameController.languages) 
		{
			if(item.Key == this.language) {
				locale = item.Key;
				break;
			}
		}
		
		if(string.IsNullOrEmpty(locale) == true) {
			Debug.LogError("[FlagManager] Cannot find languge by this.language [" + language + "]");
			return;
		}
		
		if(Localization.language != this.language)
		{
			// The choice is saved to PlayerPrefs and read back, and Localization gets the
			// dictionary value for that key. On StartScene the game is re-initialised, then the
			// settings dialog closes without animation.
			GameController.localeLang = locale;
			PlayerPrefs.SetString("language", GameController.localeLang);
			string localeLang = PlayerPrefs.GetString("language");
			Localization.language = GameController.languages[localeLang];
			if(Application.loadedLevelName == "StartScene") 		{
				GameController.Instance.InitGame();
			}
			DialogsController.Instance.CloseImmediately(dialog.gameObject);
		}		
	}
}
