/*
 * A tab in the gifts dialog. A click sets the dialog's tabMode to this tab's number and rebuilds
 * the dialog. SetActive and SetUnActive switch the tab's highlight and sprite.
 */
using UnityEngine;

public class TabManager : MonoBehaviour {
	
	public GiftsDialog giftsDialog;
	public UISprite background;
	public UISprite button;
	public int tabName;
	
	private bool baseInited;
	private Vector3 basePosition;
	
	void Awake () {
		baseInited = false;
	}
	
    private void OnClick() {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
        
		// Clicking the tab already shown plays the sound but does not rebuild the dialog.
		if(giftsDialog.tabMode == tabName) {
			return;
		}
		
        giftsDialog.tabMode = tabName;		
		giftsDialog.InitDialog();
    }
	
	/// <summary>
	/// Shows the background with the colored sprite; SetUnActive hides the background and uses the
	/// gray sprite.
	/// </summary>
	public void SetActive() {
		if(!baseInited) {
			InitBase();
		}		
		background.enabled = true;
		button.spriteName = "invite_all_button";
    }
	
	public void SetUnActive() {
		if(!baseInited) {
			InitBase();
		}
		background.enabled = false;
		button.spriteName = "invite_all_button_gray";
    }
	
	private void InitBase() {
		baseInited = true;	
	}
}
