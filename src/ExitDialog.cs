/*
 * Handles the two buttons of the exit-level prompt: resume closes the dialog, and exit marks the
 * level as failed, leaves it and closes the dialog.
 */
using UnityEngine;

public class ExitDialog : DialogsParent
{	
	override public void DialogOpened()
	{
		base.DialogOpened();
	}
	
	override public void DoAction(string actionType = "")
	{
		if(this.dialogClickAllowed == false)
		{
			Debug.Log("[Dialog] click NOT allowed");
			return;
		}
		
		if(actionType == "exit")
		{
			this.ExitLevel();
		}
		else if(actionType == "resume")
		{
			this.ResumeLevel();	
		}
		else
		{
			Debug.LogWarning("[ExitDialog] [DoAction] actionType NOT allowed. actionType = " + actionType);	
		}
	}
	
	private void ResumeLevel()
	{
		DialogsController.Instance.Close(this.gameObject);
	}
	
	private void ExitLevel()
	{
		// While this status stays set, the backdrop stays at half alpha after the closing fade.
		GameController.Instance.levelFinishedStatus = "fail";
		GameLevelController.Instance.ExitLevel();
		DialogsController.Instance.Close(this.gameObject);
	}
}
