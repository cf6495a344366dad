/*
 * Forwards presses to the settings switcher. On a short click it opens the Android email composer
 * to the support address, with a subject naming either the Facebook user or the guest mobile id,
 * plus the OS and device model, and then calls settingsButton.OnClick.
 */
using UnityEngine;

public class ContactUsButtonManager : MonoBehaviour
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
		
		string email = "Mobile App feedback from ";
		if(!string.IsNullOrEmpty(UserController.Instance.fbID))
		{
			email += UserController.Instance.fbNAME + " (" + UserController.Instance.fbID + ") ";
		}
		else
		{
			email += "Guest (" + UserController.Instance.mobileID + ")";
		}
		email += "[" + SystemInfo.operatingSystem + ", " + SystemInfo.deviceModel + "]";
		
		EtceteraAndroid.showEmailComposer(Config.SUPPORT_EMAIL, email, "",false);
		settingsButton.OnClick();
	}
	#endregion
}
