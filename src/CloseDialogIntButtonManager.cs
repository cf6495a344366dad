/*
 * Reports user activity, then closes the assigned dialog unless its DialogsParent refuses clicks.
 * It also clears GameController's startingLevel.
 */
using UnityEngine;

public class CloseDialogIntButtonManager : MonoBehaviour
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
		
		GameController.Instance.UserActive();
		
		DialogsParent dialogParent = dialog.GetComponent<DialogsParent>();
		// A missing DialogsParent only logs an error; the close still goes ahead.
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
