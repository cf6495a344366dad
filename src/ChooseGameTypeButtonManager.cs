using UnityEngine;

public class ChooseGameTypeButtonManager : MonoBehaviour
{
	public GameObject dialog;
	public string type;
	
	private void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		// Any type other than "facebook" logs in as a guest.
		if (type == "facebook")
		{
			DialogsController.Instance.ShowLoader(string.Empty);
			GameController.Instance.Subscribe();
			FacebookController.Instance.Initialize();
		}
		else
		{
			// Please note that we always log in user as a guest.
			// And we just change "isFB" variable
			// In the case of Facebook authorization this value may change
			UserController.Instance.isFB = false;

			// A stored language means setup is done. Without one, the settings dialog is shown
			// first so a language can be chosen.
			if(UnityEngine.PlayerPrefs.HasKey("language"))
			{
				GameController.Instance.InitGame();
			}
			else
			{
				SettingsDialogNew sd = DialogsController.Instance.GetDialog("SettingsDialogNew") as SettingsDialogNew;
				DialogsController.Instance.ShowImmediately(sd.gameObject);
			}
		}
		
		if (dialog != null)
		{
			DialogsController.Instance.Close(dialog, true);
		}
	}
}
