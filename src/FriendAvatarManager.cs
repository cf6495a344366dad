/*
 * Shows a friend's avatar and the friend bonus amount in a dialog, scaled by the dialog
 * multiplier. Init hands a callback to the friend before calling Refresh. The callback applies the
 * loaded texture and then removes itself with RemoveListener.
 */
using UnityEngine;

public class FriendAvatarManager : MonoBehaviour {

	public UILabel value;
	public UITexture avatar;
	public Vector3 avatarSize;

	[HideInInspector]
	public Friend friendData;
	EventHandlerFriend avatarCallback;

	void Start () {
		// The base size is 27 by 27 units, applied through localScale, so a dialogsMulty of 2
		// gives 54 by 54.
		avatarSize = new Vector3(27f, 27f, 1f);
		avatarSize *= GameController.Instance.dialogsMulty;
		avatar.transform.localScale = avatarSize;
		avatar.transform.localPosition += new Vector3(0f, 1f, 0f) * GameController.Instance.dialogsMulty;

		value.text = Config.dailyBonus_friendBonus.ToString();
	}

	/// <summary>
	/// friendData must be assigned before this is called. The cached delegate is reused so that the
	/// same instance is later passed to RemoveListener.
	/// </summary>
	public void Init () {
		if (avatarCallback == null) {
			avatarCallback = OnPlayerInitialized;
		}
		friendData.GetFriendsTexture(avatarCallback);
		friendData.Refresh();
	}

	/// <summary>
	/// The avatar check skips texture work when the widget has already been destroyed.
	/// </summary>
	void OnPlayerInitialized (Friend fr) {
		if (avatar) {
			avatar.material = null;
			avatar.mainTexture = fr.GetFriendsTexture();
		}
		if (avatarCallback != null) {
			friendData.RemoveListener(avatarCallback);
		}
	}
}
