/*
 * Shows the language selection screen of flag buttons, laid out once on first open. The layout
 * scales flag positions by pixel size on iPhone@2x devices and by 0.8 on screens narrower than 500
 * pixels. It then places the close button and title from the screen size.
 */
using UnityEngine;

public class SettingsDialogNew : DialogsParent {

	public UISprite fullBack;
	public UISprite settingsBack;
	public UISprite languageBack;
	public GameObject closeButton;
	public UILabel dialogTitle;
	public FlagManager[] flags;

	private string startLanguage;
	private bool elementsInited = false;

	public override void InitDialog() {
		base.InitDialog();
	
		startLanguage = PlayerPrefs.GetString("language");
	}

	public override void DialogOpened() {
		base.DialogOpened();

		// Layout runs only once because the flag scaling multiplies positions and would compound
		// on every opening.
		if (!elementsInited) {
			InitSpecialElements();
			elementsInited = true;
		}
	}

	public override void DoAction(string actionType = "") {
		DialogsController.Instance.Close(this.gameObject, true);
	}

	protected override void InitSpecialElements() {
		UDebug.LogWarning("this.startLanguage = " + startLanguage);
		// Sized 200 units past the screen in each dimension so the backdrop covers the edges.
		fullBack.transform.localScale = new Vector3(GameController.Instance.screenWidth + 200, GameController.Instance.screenHeight + 200, 1);

		for (int i=0; i<flags.Length; i++) {
			flags[i].Init(this);
			if (retinaProAtlasController.realDeviceName == "iPhone@2x") {
				flags[i].transform.localPosition *= GameController.Instance.pixelSize;
			}
			if (Screen.width < 500)
				flags[i].transform.localPosition *= 0.8f;
		}

		InitFlagsColors();
		// Placed at 0.45 of screen width and 0.4 of screen height in local coordinates; the title
		// shares its height.
		closeButton.transform.localPosition = new Vector3(GameController.Instance.screenWidth * 0.45f, GameController.Instance.screenHeight * 0.4f, 0);
		dialogTitle.transform.localPosition = new Vector3(0, closeButton.transform.localPosition.y, 0);
	}

	public void InitFlagsColors() {
		for (int i=0; i<flags.Length; i++) {
			flags[i].InitColor();
		}
	}

	protected override void ResetDialog() {
		
	}

}
