/*
 * Base of every dialog. DialogsController broadcasts InitPosition and InitDialog when it shows a
 * dialog, DialogOpened when the slide-in ends and DialogClosed when the slide-out ends. Clicks are
 * refused from DialogClosed (and before the first open) until DialogOpened, so a button cannot act
 * while the dialog slides in; an open dialog that runs InitDialog again keeps taking them. The
 * first InitDialog fits the dialog to the screen once; DialogClosed hides it and lets the dialog
 * reset itself.
 */
using UnityEngine;

public class DialogsParent : MonoBehaviour
{
	public bool dialogClickAllowed;
	
	private bool sizeInited;
	
	public virtual void InitPosition()
	{
	}
	
	public virtual void InitDialog()
	{
		if(!this.sizeInited)
		{
			this.sizeInited = true;
			DialogsController.Instance.InitDialogToScreen(this.gameObject);
		}
	}
	
	public virtual void DialogOpened()
	{
		this.dialogClickAllowed = true;
	}
	
	public virtual void DoAction(string actionType = "")
	{
	}
	
	protected virtual void ResetDialog()
	{
	}
	
	protected virtual void InitSpecialElements()
	{
	}
	
	private void DialogClosed()
	{
		this.dialogClickAllowed = false;
		NGUITools.SetActive(this.gameObject, false);
		this.ResetDialog();
	}
}
