/*
 * Closes the assigned dialog when clicked, unless its DialogsParent refuses clicks. It also clears
 * GameController's startingLevel.
 */
using UnityEngine;

public class CloseDialogButtonManager : MonoBehaviour
{
	public GameObject dialog;
	
	void Awake()
	{
		if (dialog == null)
		{
			Debug.LogError("CloseDialogButtonManager NOT inited");
		}
	}
	
	private void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		DialogsParent dialogParent = dialog.GetComponent<DialogsParent>();
		// A dialog without a DialogsParent logs an error but still closes.
		if (dialogParent == null)
		{
			Debug.LogError("[Dialog] cannot get DialogsParent");
		}
		
		if (dialogParent != null && !dialogParent.dialogClickAllowed)
		{
			Debug.Log("[Dialog] click NOT allowed");
			return;
		}

		GameController.Instance.startingLevel = false;
		DialogsController.Instance.Close(dialog, true);
	}
}
