/*
 * Opens the friend picker for a gift. It closes its own dialog at once, passes giftId to the
 * select-friends dialog as forGift, and shows that dialog.
 */
using UnityEngine;

public class ChooseGiftButtonManager : MonoBehaviour
{
	public GameObject dialog;
	[HideInInspector]
	public string giftId;
	
	private void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);

		GameController.Instance.UserActive();

		Debug.Log("[ChooseGiftButtonManager] [OnClick]");
		
		DialogsController.Instance.CloseImmediately(dialog);
		SelectFriendsDialog dlg = DialogsController.Instance.GetSelectFriendsDialog();
		dlg.forGift = giftId;
		DialogsController.Instance.Show(dlg.gameObject, true, false);
	}
}
