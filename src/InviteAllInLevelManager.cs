/*
 * Opens friend selection with every friend preselected and no gift set for a Facebook user. Anyone
 * else gets the Facebook login dialog.
 */
using UnityEngine;

public class InviteAllInLevelManager : MonoBehaviour {

	public LevelDialog levelDialog;

	void OnClick () {
		if (UserController.Instance.isFB) {
			SelectFriendsDialog dialog = DialogsController.Instance.GetSelectFriendsDialog();
			dialog.forGift = string.Empty;
			dialog.autoselectAll = true;
			DialogsController.Instance.Show(dialog.gameObject);
			return;
		}
		FBloginDialog dialogLogin = DialogsController.Instance.GetDialog("FBloginDialog") as FBloginDialog;
		DialogsController.Instance.Show(dialogLogin.gameObject);
	}
}
