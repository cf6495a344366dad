/*
 * Lets the player set music and sound volume with two scroll bars, and reloads the game if the
 * language changed while the dialog was open. InitDialog records the stored language and
 * subscribes both bar callbacks. ResetDialog compares the language and removes the callbacks, so
 * each opening adds exactly one subscription. Each bar change writes the volume to GameController
 * and PlayerPrefs and updates its percent label.
 */
using UnityEngine;

public class SettingsDialog : DialogsParent {

	public UIScrollBar scrollBarMusic;
	public UIScrollBar scrollBarSound;
	public UILabel username;
	public UILabel musicVol;
	public UILabel soundVol;

	private string startLanguage;

	public override void InitDialog() {
		base.InitDialog();
		InitSpecialElements();
	
		username.text = UserController.Instance.fbNAME;

		startLanguage = PlayerPrefs.GetString("language");
		EventDelegate.Add(scrollBarMusic.onChange, new EventDelegate.Callback(OnMusicScrollBarChange));
		EventDelegate.Add(scrollBarSound.onChange, new EventDelegate.Callback(OnSoundScrollBarChange));		
	}

	public override void DoAction(string actionType = "") {
		DialogsController.Instance.Close(this.gameObject, true);
	}

	protected override void InitSpecialElements() {
		scrollBarMusic.value = GameController.Instance.musicVol;
		scrollBarSound.value = GameController.Instance.soundVol;

		// Labels show the 0–1 volume as a rounded percent; for example, 0.456 becomes "46%".
		musicVol.text = Mathf.RoundToInt(GameController.Instance.musicVol * 100).ToString() + "%";
		soundVol.text = Mathf.RoundToInt(GameController.Instance.soundVol * 100).ToString() + "%";
	}

    private void OnMusicScrollBarChange()
    {
        GameController.Instance.musicVol = scrollBarMusic.value;
        PlayerPrefs.SetFloat("musicVol", GameController.Instance.musicVol);
        musicVol.text = Mathf.RoundToInt(GameController.Instance.musicVol * 100).ToString() + "%";
        // Applied to the playing music source at once, so the change is audible while dragging.
        GameController.Instance.currentMusic.musicSource.volume = GameController.Instance.musicVol;
    }

    private void OnSoundScrollBarChange()
    {
        GameController.Instance.soundVol = scrollBarSound.value;
        PlayerPrefs.SetFloat("soundVol", GameController.Instance.soundVol);
        soundVol.text = Mathf.RoundToInt(GameController.Instance.soundVol * 100).ToString() + "%";
        // Plays a UI sound so the new effect volume can be heard.
        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
    }

	protected override void ResetDialog() {
		// A language change clears controller state, destroys the Controllers object and loads the
		// Start scene, so everything is rebuilt in the new language.
		if (startLanguage != PlayerPrefs.GetString("language")) {
			GameController.Instance.levelFinishedStatus = "";
			GameController.Instance.controllerInited = false;
			GameObject go = GameObject.Find("Controllers");
			if (go != null)
			Destroy(go);
			Application.LoadLevel("StartScene");
		}

		EventDelegate.Remove(scrollBarMusic.onChange, new EventDelegate.Callback(OnMusicScrollBarChange));
		EventDelegate.Remove(scrollBarSound.onChange, new EventDelegate.Callback(OnSoundScrollBarChange));
	}

}
