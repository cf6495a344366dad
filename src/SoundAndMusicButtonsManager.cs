/*
 * Backs a sound or a music toggle button, chosen by type. Start loads the stored flag from
 * PlayerPrefs into GameController, writing 1 as the default if none is stored. A click flips the
 * stored flag, copies it back and updates the sprite. Presses go to the settings switcher, so
 * holding shows a tooltip and the click that ends a long hold changes nothing.
 */
using UnityEngine;

public class SoundAndMusicButtonsManager : MonoBehaviour {
	
	public SettingsPanelSwitcher settingsButton;
	public UISprite sprite;
	public string type;
	
	/// <summary>
	/// A missing key is written as 1 (on) first, so every later GetInt finds a stored value.
	/// </summary>
	void Start () {
		if(type == "sound") {
			if(PlayerPrefs.HasKey("sound")) {
				GameController.Instance.sound = PlayerPrefs.GetInt("sound");	
			} else {
				PlayerPrefs.SetInt("sound", 1);
				GameController.Instance.sound = PlayerPrefs.GetInt("sound");	
			}		
		}
		if(type == "music") {
			if(PlayerPrefs.HasKey("music")) {
				GameController.Instance.music = PlayerPrefs.GetInt("music");
			} else {
				PlayerPrefs.SetInt("music", 1);
				GameController.Instance.music = PlayerPrefs.GetInt("music");	
			}
		}
		
		UpdateSprite();		
	}
	
	private void OnPress(bool isDown){
		settingsButton.OnPressFromButton(isDown, gameObject);
	}
	
    private void OnClick()
    {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		
		if(settingsButton.OnClickIsLong()) { 
			return;
		}
		
        if (type == "sound") {
			int currentSoundValue = PlayerPrefs.GetInt("sound");
			// Any stored value other than 1 turns the flag back on.
			if(currentSoundValue == 1) {
				currentSoundValue = 0;
			} else {
				currentSoundValue = 1;
			}
            PlayerPrefs.SetInt("sound", currentSoundValue);
			GameController.Instance.sound = PlayerPrefs.GetInt("sound");
        }
        if (type == "music") {
			int currentMusicValue = PlayerPrefs.GetInt("music");
			if(currentMusicValue == 1) {
				currentMusicValue = 0;
			} else {
				currentMusicValue = 1;
			}
			PlayerPrefs.SetInt("music", currentMusicValue);
			GameController.Instance.music = PlayerPrefs.GetInt("music");
        }
		UpdateSprite();
    }
	
	/// <summary>
	/// The music branch also plays or pauses currentMusic, so the call from Start applies the
	/// stored music setting as well as the icon.
	/// </summary>
	private void UpdateSprite() {
		if(type == "sound") { 
			if (GameController.Instance.sound == 1) {
				sprite.spriteName = "sound_on_sign"; 
			}			
			else {
				sprite.spriteName = "sound_off_sign"; 
			}
		}
		if(type == "music") {
			if (GameController.Instance.music == 1) {
				GameController.Instance.currentMusic.Play();
				sprite.spriteName = "music_on_sign"; 
			}
			else {
				GameController.Instance.currentMusic.Pause();
				sprite.spriteName = "music_off_sign"; 
			}				
		}		
	}
}
