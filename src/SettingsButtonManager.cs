/*
 * Shows the release version on its label and, on click, opens the settings dialog only when no
 * other dialog is open.
 */
using UnityEngine;

public class SettingsButtonManager : MonoBehaviour
{
	public UILabel version;

	private void Start()
	{
		version.text = GameController.Instance.releaseVersion;
	}

	private void OnClick()
	{
		if (DialogsController.Instance.OpenedDialogs <= 0)
		{
			SettingsDialog settingsDialog = DialogsController.Instance.GetSettingsDialog();
			DialogsController.Instance.Show(settingsDialog.gameObject, false, true);
		}
	}
}
