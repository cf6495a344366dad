/*
 * A click marks the user active, plays the select sound unless disableClickSound is set, and
 * passes actionName to dialog.DoAction.
 */
using UnityEngine;

public class DialogActionButtonManager : MonoBehaviour
{
	public DialogsParent dialog;
	public string actionName;
	
	public bool disableClickSound;
	
	#region buttons actions
	void OnClick()
	{
		if(!disableClickSound){
			SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		}
		GameController.Instance.UserActive();
		
		dialog.DoAction(actionName);
	}
	#endregion
}
