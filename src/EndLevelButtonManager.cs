/*
 * Forwards presses to the settings switcher. A short click opens ExitDialog only when no dialog is
 * open and the level controller reports inited; otherwise the click does nothing beyond the sound.
 */
using UnityEngine;

public class EndLevelButtonManager : MonoBehaviour
{
	public SettingsPanelSwitcher settingsButton;
	
	void OnPress(bool isDown)
	{
		settingsButton.OnPressFromButton(isDown, gameObject);
	}
	
	#region buttons actions
	void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		
		if(settingsButton.OnClickIsLong()) return;
		
		if(DialogsController.Instance.OpenedDialogs < 1 && GameLevelController.Instance.inited)
		{
			ExitDialog dialog = DialogsController.Instance.GetDialog("ExitDialog") as ExitDialog;
			DialogsController.Instance.Show(dialog.gameObject, false, true);
		}
	}
	#endregion
}
