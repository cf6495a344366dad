/*
 * Drives a settings panel that scales open and shut on click, and shows a tooltip for any of its
 * buttons held past touchTime. Both press handlers record the press start time. Update watches
 * that time and, once it passes touchTime, shows a tooltip chosen by the pressed object's name.
 * Release sets longTouch, which OnClick and OnClickIsLong use to ignore the click that ends a long
 * hold. Opening and closing run iTween scale tweens, and inAnimation blocks another toggle until
 * iTween calls FinishAnimation back.
 */
using UnityEngine;
using System.Collections;

public class SettingsPanelSwitcher : MonoBehaviour {
	
	public GameObject settingsPanel;
	public LanguageButtonManager languageButton;
	public UILabel versionLabel;
	
	public TooltipManager tooltip;
	private float touchStarted;
	/// <summary>
	/// Seconds a press must last to count as long; the same threshold starts the tooltip in Update
	/// and sets longTouch on release.
	/// </summary>
	private float touchTime = 0.4f;
	private bool specialTooltipShowed;
	private bool longTouch;	
	private GameObject currentButton;
    private bool isEnabled;
	private bool inAnimation;
    
	void Start () {
		StartCoroutine(InitPanel());
		
		if(versionLabel != null) {
			versionLabel.text = GameController.Instance.releaseVersion;	
		}
	}
	
	/// <summary>
	/// After two frames, shrinks the panel to the closed scale HidePanel uses and scales the
	/// collider center by dialogsMulty.
	/// </summary>
	private IEnumerator InitPanel() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		settingsPanel.transform.localScale = new Vector3 (0.1F, 0.1F, 0.1F);
		
		BoxCollider bc = gameObject.GetComponent <BoxCollider> ();
		bc.center *= GameController.Instance.dialogsMulty;
	}	
    
    /// <summary>
    /// SoundAndMusicButtonsManager forwards its presses here, so one timer serves every button.
    /// Example: press at 10.0 s and release at 10.5 s gives 0.5 &gt; 0.4, so longTouch is true.
    /// </summary>
    public void OnPressFromButton(bool isDown, GameObject button){
		currentButton = button;
		if(isDown) {
			touchStarted = Time.time;
		} else {
			
			if(Time.time - touchStarted > touchTime) {
				longTouch = true;
			} else {
				longTouch = false;
			}
			// Zero stops Update from raising the tooltip again, because Update requires
			// touchStarted > 0.
			touchStarted = 0;			
			specialTooltipShowed = false;
			tooltip.Hide();
			NGUITools.SetActive(tooltip.gameObject, false);
		}			
	}	
	
	public void OnPress(bool isDown){
		currentButton = gameObject;
		if(isDown) {
			touchStarted = Time.time;
		} else {			
			if(Time.time - touchStarted > touchTime) {
				longTouch = true;
			} else {
				longTouch = false;
			}
			touchStarted = 0;			
		}			
	}		
	
	/// <summary>
	/// Child buttons call this from their OnClick. True means the click ended a long hold and must
	/// be ignored; a short press also hides the tooltip here.
	/// </summary>
	public bool OnClickIsLong(){
		if(!longTouch) {
			tooltip.Hide();
			NGUITools.SetActive(tooltip.gameObject, false);
		}		
		return longTouch;
	}
	
    public void OnClick() {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		
		// A long hold asked for a tooltip, so the click that follows its release does not toggle
		// the panel.
		if(longTouch) { 
			return;
		}
		
		tooltip.Hide();	
		NGUITools.SetActive(tooltip.gameObject, false);
		
		if(languageButton != null) {
			languageButton.UpdateFlag();
		}	
		// Ignoring clicks mid-tween keeps isEnabled in step with the scale the running tween ends
		// at.
		if(inAnimation) {
			return;
		}
        if (isEnabled) {
			HidePanel();
        } else {
			ShowPanel();
        }
    }
	
	void Update () {
		// The panel.enabled check stops the tooltip being re-shown every frame while it is already
		// up.
		if(touchStarted > 0 && !tooltip.panel.enabled && Time.time - touchStarted > touchTime) {
			string tooltipKey = string.Empty;
			Vector3 offset = Vector3.zero;
			
			if(currentButton.name == "SettingsButton") {
				tooltipKey = "tooltip_set_wheel";
				offset = new Vector3(-40, 40, 0);
			}
			if(currentButton.name == "ButtonHelp") {
				tooltipKey = "tooltip_set_help";
				offset = new Vector3(-10, 20, 0);
			}
			if(currentButton.name == "ButtonLanguage") {
				tooltipKey = "tooltip_select_language";
				offset = new Vector3(-10, 30, 0);
			}	
			if(currentButton.name == "ButtonMusic") {
				tooltipKey = "tooltip_set_music";
				offset = new Vector3(-10, 20, 0);
			}
			if(currentButton.name == "ButtonSound") {
				tooltipKey = "tooltip_set_sf";
				offset = new Vector3(-10, 20, 0);
			}
			if(currentButton.name == "ButtonClose") {
				tooltipKey = "tooltip_exit";
				offset = new Vector3(-10, 20, 0);
			}
			
			// An unlisted name leaves an empty key and a zero offset. The offset scales with
			// dialogsMulty: SettingsButton at dialogsMulty 2 is shifted by (-80, 80).
			tooltip.SetText(tooltipKey, new string[]{}, string.Empty, string.Empty);
			tooltip.Show(currentButton.transform.localPosition + offset * GameController.Instance.dialogsMulty, "left", 2.5f);						
		}
	}	
	
	/// <summary>
	/// iTween calls FinishAnimation back by its name string, so renaming that method leaves
	/// inAnimation stuck at true and blocks every later toggle.
	/// </summary>
	private void HidePanel() {
		isEnabled = false;
		inAnimation = true;
		
		Hashtable args = new Hashtable();						
		args.Add("scale", new Vector3(0.1f, 0.1f, 0.1F));			
		args.Add("islocal", true);
		args.Add("time", 0.4f);
		args.Add("easetype", iTween.EaseType.easeInOutCirc);
		args.Add("oncompletetarget", gameObject);
		args.Add("oncomplete", "FinishAnimation");
        iTween.ScaleTo(settingsPanel, args);
	}
	
	private void ShowPanel() {
		isEnabled = true;	
		inAnimation = true;
		
		Hashtable args = new Hashtable();						
		args.Add("scale", new Vector3(1f, 1f, 1F));			
		args.Add("islocal", true);
		args.Add("time", 0.4f);
		args.Add("easetype", iTween.EaseType.easeInOutCirc);
		args.Add("oncompletetarget", gameObject);
		args.Add("oncomplete", "FinishAnimation");
        iTween.ScaleTo(settingsPanel, args);
	}
	
	/// <summary>
	/// Runs on iTween's oncomplete for both tweens, which unlocks OnClick.
	/// </summary>
	private void FinishAnimation() {
		inAnimation = false;
	}
	
}
