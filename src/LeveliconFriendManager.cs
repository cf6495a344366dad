/*
 * Shows a friend's avatar as a marker on the map. Start sizes the frame from the dialog scale and
 * shows a default material while the friend's picture is requested. It then attaches the marker to
 * the map background. When the picture is ready, OnPlayerInitialized swaps it in, unregisters
 * itself and makes the avatar, its frame and the button sprite visible. friendData must be
 * assigned before Start runs, or the marker deactivates itself.
 */
using UnityEngine;

public class LeveliconFriendManager : MonoBehaviour
{
    public UITexture avatar;
    public UISprite avatarHolder;
    public Material defMaterial;
    public FriendIconButtonManager button;

    [HideInInspector]
    public Friend friendData;

    private Vector3 avatarSize;
    private Vector3 basePosition;

    private EventHandlerFriend avatarCallback = null;


    private void Start()
    {
        // Sizes scale with dialogsMulty: at 2 the avatar is 66 units square and the holder is
        // round(66 × 1.9) = 125 wide.
        avatarSize = new Vector3(33, 33, 1) * GameController.Instance.dialogsMulty;

        avatarHolder.width = Mathf.RoundToInt(avatarSize.x * 1.9f);

        button.transform.localPosition *= GameController.Instance.dialogsMulty;

        NGUITools.SetActive(avatar.gameObject, true);
        avatar.width = Mathf.RoundToInt(avatarSize.x);
        avatar.height = Mathf.RoundToInt(avatarSize.x);

        if (friendData == null)
        {
            Debug.LogWarning("[LeveliconFriendManager] [Start] this.friendData IS NULL");
            NGUITools.SetActive(gameObject, false);

            return;
        }
        avatar.material = defMaterial;
        // The handler is built once and kept, so the same delegate instance can later be passed to
        // RemoveListener.
        if (avatarCallback == null)
        {
            avatarCallback = new EventHandlerFriend(OnPlayerInitialized);
        }
        friendData.GetFriendsTexture(avatarCallback);
        friendData.Refresh();

        if (friendData != null)
        {
            button.fid = friendData.fid;
            button.SetSize();
        }
        // A marker for the current user's own id keeps its avatar but hides the button.
        if (friendData.fid == UserController.Instance.fbID) //for very strange cases
        {
            NGUITools.SetActive(button.gameObject, false);
        }

        transform.parent = GameController.Instance.mapBackground.tr;
        transform.localScale = new Vector3(1.5f, 1.5f, 1);

        Vector3 buttonPosition = button.transform.localPosition;
        buttonPosition.z = 0;
        button.transform.localPosition = buttonPosition;
    }

    private void OnPlayerInitialized(Friend fr)
    {
        // Unity's object check skips the texture work if the avatar was destroyed before the
        // picture arrived.
        if (avatar)
        {
            avatar.material = null;
            avatar.mainTexture = fr.GetFriendsTexture(PicSize.Normal);
            avatar.shader = Shader.Find("Unlit/Transparent Colored");
            avatar.width = Mathf.RoundToInt(avatarSize.x);
            avatar.height = Mathf.RoundToInt(avatarSize.x);
            if (avatar.shader == null)
            {
                Debug.LogError("[LeveliconFriendManager] [OnPlayerInitialized] SHADER NOT FOUND");
            }
        }
        if (avatarCallback != null)
        {
            friendData.RemoveListener(avatarCallback);
        }
        avatarHolder.enabled = true;
        avatar.enabled = true;
        button.sprite.enabled = true;
    }
}
