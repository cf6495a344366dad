/*
 * Shows the flag for the current language on a settings button and opens the settings dialog on
 * click. The flag material is picked by name, and the flag is resized once after its first frame.
 * Presses go to the settings button, whose long-click check stops the dialog from opening.
 */
using System.Collections;
using UnityEngine;

public class LanguageButtonManager : MonoBehaviour {

	public SettingsPanelSwitcher settingsButton;
	public UITexture flag;
	public Material[] flagMaterials;

	bool sizeInited;

	void Start () {
		UpdateFlag();
	}

	/// <summary>
	/// The flag's material is matched against the language name for GameController.localeLang. If
	/// no material matches, the flag is left with a null material.
	/// </summary>
	public void UpdateFlag () {
		Material mat = null;
		for (int i = 0; i < flagMaterials.Length; i++) {
			if (flagMaterials[i].name == GameController.languages[GameController.localeLang]) {
				mat = flagMaterials[i];
				break;
			}
		}
		flag.material = mat;
		if (!sizeInited) {
			sizeInited = true;
			StartCoroutine(FixFuckingFlag());
		}
	}

	/// <summary>
	/// Waits for the end of a frame, then records the current width and height. It makes the flag
	/// pixel-perfect while correction is allowed, and one frame later writes back the recorded
	/// size. On iPhone@2x that size is multiplied by pixelSize, so 40 becomes 80 at a pixelSize of
	/// 2.
	/// </summary>
	IEnumerator FixFuckingFlag () {
		yield return new WaitForEndOfFrame();
		int width = flag.width;
		int height = flag.height;
		flag.enabled = false;
		flag.allowCorrection = true;
		flag.MakePixelPerfect();
		yield return new WaitForEndOfFrame();
		flag.allowCorrection = false;
		flag.enabled = true;
		float fix = 1f;
		if (retinaProAtlasController.realDeviceName == "iPhone@2x") {
			fix = GameController.Instance.pixelSize;
		}
		flag.width = Mathf.RoundToInt(width * fix);
		flag.height = Mathf.RoundToInt(height * fix);
	}

	void OnPress (bool isDown) {
		settingsButton.OnPressFromButton(isDown, gameObject);
	}

	void OnClick () {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		// The sound plays even when the click turns out to be long, but a long click does not open
		// the dialog.
		if (settingsButton.OnClickIsLong()) {
			return;
		}
		SettingsDialogNew dialog = DialogsController.Instance.GetDialog("SettingsDialogNew") as SettingsDialogNew;
		DialogsController.Instance.ShowImmediately(dialog.gameObject);
		settingsButton.OnClick();
	}
}
