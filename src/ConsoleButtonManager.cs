/*
 * Toggles the saved "console_enabled" flag between 0 and 1, treating a missing key as off, then
 * asks the scene's Console, if one exists, to refresh.
 */
using UnityEngine;

public class ConsoleButtonManager : MonoBehaviour
{
	public SettingsPanelSwitcher settingsButton;
	
	void OnClick()
	{
		if(PlayerPrefs.HasKey("console_enabled") && PlayerPrefs.GetInt("console_enabled") == 1)
		{
			PlayerPrefs.SetInt("console_enabled", 0);
		}
		else
		{
			PlayerPrefs.SetInt("console_enabled", 1);
		}
		
		Console console = GameObject.FindObjectOfType<Console>();
		if(console != null) console.UpdateView();
	}
}
