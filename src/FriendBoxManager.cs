/*
 * Builds one friend entry in a scrollable friend list. It shows a name cut to eight characters, a
 * placeholder texture and a toggle. Start sizes the avatar in pixels through width and height,
 * keeping localScale at one. Init shows the placeholder first and then asks the friend for its
 * real texture. It also links the drag handler to the parent scroll view so that dragging the
 * entry scrolls the list.
 */
using UnityEngine;

public class FriendBoxManager : MonoBehaviour {

	public UILabel friendName;
	public UITexture avatar;
	public Material defMaterial;
	public UIToggle checkbox;
	public Texture friendTexture;
	public UIDragScrollView drPanelContents;
	Vector3 avatarSize;

	[HideInInspector]
	public Friend friendData;
	EventHandlerFriend avatarCallback;

	void Start () {
		DialogsController.Instance.InitDialogToScreen(gameObject);
		// The size is 70 by 70 scaled by dialogsMulty, for example 105 by 105 at 1.5. It is cast
		// to int when written to width and height.
		avatarSize = new Vector3(70f, 70f, 1f);
		avatarSize *= GameController.Instance.dialogsMulty;
		avatar.transform.localScale = Vector3.one;
		avatar.transform.localPosition += new Vector3(0f, 1.5f, 0f) * GameController.Instance.dialogsMulty;
		avatar.width = (int)avatarSize.x;
		avatar.height = (int)avatarSize.y;
	}

	/// <summary>
	/// friendData may be null here. In that case only the placeholder texture and the scroll
	/// binding are set.
	/// </summary>
	public void Init (UIScrollView parentPanel) {
		if (friendData != null) {
			friendName.text = Common.StringMaxLength(friendData.firstName, 8, string.Empty);
		}
		avatar.material = null;
		avatar.mainTexture = friendTexture;
		avatar.shader = Shader.Find("Unlit/Transparent Colored");
		
		if (avatarCallback == null) {
			avatarCallback = OnPlayerInitialized;
		}
		if (friendData != null) {
			friendData.GetFriendsTexture(avatarCallback);
			friendData.Refresh();
		}
		drPanelContents.scrollView = parentPanel;
	}

	void OnPlayerInitialized (Friend fr) {
		if (avatar) {
			// The widget is disabled while mainTexture is swapped and then enabled again.
			avatar.enabled = false;
			avatar.mainTexture = fr.GetFriendsTexture();
			avatar.enabled = true;
		}
		if (avatarCallback != null) {
			friendData.RemoveListener(avatarCallback);
		}
	}
}
