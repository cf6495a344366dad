/*
 * Opens the pause dialog on click, but only when no dialog is open and the level controller
 * reports it is inited.
 */
using UnityEngine;

public class PauseButtonManager : MonoBehaviour
{
	public UISprite sprite;

	private void OnClick()
	{
		if (DialogsController.Instance.OpenedDialogs < 1 && GameLevelController.Instance.inited)
		{
			PauseDialog pauseDialog = DialogsController.Instance.GetDialog("PauseDialog") as PauseDialog;
			DialogsController.Instance.Show(pauseDialog.gameObject, false, true);
		}
	}
}
