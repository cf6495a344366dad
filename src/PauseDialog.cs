/*
 * A pause dialog that closes itself on any action while clicks are allowed; its reset is
 * overridden to do nothing.
 */
using UnityEngine;

public class PauseDialog : DialogsParent
{
	public override void InitDialog()
	{
		base.InitDialog();
	}

	public override void DialogOpened()
	{
		base.DialogOpened();
	}

	protected override void ResetDialog()
	{
	}

	public override void DoAction(string actionType = "")
	{
		if (!base.dialogClickAllowed)
		{
			Debug.Log("[Dialog] click NOT allowed");
			return;
		}
		DialogsController.Instance.Close(base.gameObject, true);
	}
}
