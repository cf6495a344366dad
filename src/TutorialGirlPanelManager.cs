using UnityEngine;

/// <summary>
/// Shows localized tutorial text and a blinking tap hint. Start registers the panel with
/// DialogsController and shrinks the text to 70% in phone mode.
/// </summary>
public class TutorialGirlPanelManager : MonoBehaviour {

	public UILocalize description;
	public UISprite mouseSprite;

	public string mode;

	private bool needMouse = false;
	private bool currentStatus = false;
	private float mouseLastTimeSwitch = 0.0f;
	private float mouseDeltaTimeSwitch = 0.7f;

	// Use this for initialization
	void Start () {

		DialogsController.Instance.InitDialogToScreen(this.gameObject);

		if (mode == "phone") {
			description.transform.localScale = description.transform.localScale * 0.7f;
		}

	}
	
	// Update is called once per frame
	void Update () {

		if (needMouse) {
			// While SetMouse(true) holds, the hint toggles between the tap_anim_on and
			// tap_anim_off sprites every 0.7 s.
			if (mouseLastTimeSwitch+mouseDeltaTimeSwitch < Time.time) {
				mouseSprite.enabled = true;
				mouseLastTimeSwitch = Time.time;
				if (currentStatus) {
					currentStatus = false;
					mouseSprite.spriteName = "tap_anim_off";
					mouseSprite.MakePixelPerfect();
				} else {
					currentStatus = true;
					mouseSprite.spriteName = "tap_anim_on";
					mouseSprite.MakePixelPerfect();
				}
			}
		}

	}

	public void SetText (string key) {

		description.key = key;
		description.Localize();

	}

	/// <summary>
	/// Turning the hint off also stops Update from toggling it back on.
	/// </summary>
	public void SetMouse (bool status) {
		if (status) {
			needMouse = true;
			mouseSprite.enabled = true;
		} else {
			needMouse = false;
			mouseSprite.enabled = false;
		}
	}

}
