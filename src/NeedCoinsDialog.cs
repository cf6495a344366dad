/*
 * A prompt to buy coins. Clicks are ignored while the base disallows them. On "buy" it closes
 * itself and then shows the coin dialog returned by GetBuyExtraDialog; "cancel" only closes it,
 * and other actions log a warning.
 */
using UnityEngine;

public class NeedCoinsDialog : DialogsParent
{
	public override void DialogOpened()
	{
		base.DialogOpened();
	}

	public override void InitDialog()
	{
		base.InitDialog();
	}

	public override void DoAction(string actionType = "")
	{
		if (!base.dialogClickAllowed)
		{
			Debug.Log("[Dialog] click NOT allowed");
			return;
		}
		if (actionType == "buy")
		{
			DialogsController.Instance.Close(base.gameObject, true);
			BuyCoinsDialog buyExtraDialog = DialogsController.Instance.GetBuyExtraDialog();
			DialogsController.Instance.Show(buyExtraDialog.gameObject, true, true);
		}
		else if (actionType == "cancel")
		{
			DialogsController.Instance.Close(base.gameObject, true);
		}
		else
		{
			Debug.LogWarning("[NeedCoinsDialog] [DoAction] actionType NOT allowed. actionType = " + actionType);
		}
	}
}
