using UnityEngine;

public class ChangeLanguageButtonManager : MonoBehaviour
{
	public int direction = 0; // -1 - left direction, +1 - right
	public UILocalize languageName;

	// Use this for initialization
	void Start ()
	{
		SetCurrentLanguageName();
	}

	void OnClick()
	{
		// Positions are 1-based. If the current language is not found, i ends at Count, which
		// makes it act like the last entry.
		int i = 0;
		foreach (var item in GameController.languages)
		{
			i++;
			if (item.Key == GameController.localeLang)
			{
				break;
			}
		}
		// i is 0 only when the language table is empty.
		if (i == 0)
		{
			Debug.LogError("[ChangeLanguageButtonManager] Language not found at all!");
			return;
		}

		// The index wraps around: stepping left from 1 goes to Count, and stepping right from
		// Count goes to 1.
		i += direction;

		if (i == 0)
		{
			i = GameController.languages.Count;
		}
		else if (i > GameController.languages.Count)
		{
			i = 1;
		}

		int currentPosition = 0;
		foreach (var item in GameController.languages)
		{
			currentPosition++;
			if (currentPosition == i)
			{
				GameController.localeLang = item.Key;
				Localization.language = item.Value;
				PlayerPrefs.SetString("language", GameController.localeLang);

				// Set new language to language name button
				SetCurrentLanguageName();
				break;
			}
		}
	}

	/// <summary>
	/// Sets the name of the current language (how it writes to the screen).
	/// </summary>
	private void SetCurrentLanguageName()
	{
		// The display name comes from the localization key that matches the language.
		languageName.key = "Dialogs.Settings.Language." + Localization.language;
		languageName.Localize();


	}
}
