/*
 * Plus-icon click handler: after a select sound and marking the user active, type "lives" shows
 * the buy-lives dialog and any other type shows the buy-coins dialog.
 */
using UnityEngine;

public class PlusIconManager : MonoBehaviour
{
	public string type;

	private void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		if (type == "lives")
		{
			BuyLivesDialog buyExtraLivesDialog = DialogsController.Instance.GetBuyExtraLivesDialog();
			DialogsController.Instance.Show(buyExtraLivesDialog.gameObject, false, true);
		}
		else
		{
			BuyCoinsDialog buyExtraDialog = DialogsController.Instance.GetBuyExtraDialog();
			DialogsController.Instance.Show(buyExtraDialog.gameObject, false, true);
		}
	}
}
