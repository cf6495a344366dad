/*
 * Shows a two-player score comparison after the player passes a friend. InitDialog hides both
 * avatars and starts InitPlayers, which waits two frames, then fills names, scores and the
 * localized description from friend1 and friend2 and requests each friend's picture. When a
 * picture arrives, the callback starts a coroutine that builds a material for that avatar and then
 * unregisters itself. The "share" action sends friend2's fid and levelNum through
 * FacebookController and closes the dialog. levelNum, friend1 and friend2 must be assigned before
 * InitPlayers reads them, two frames after InitDialog.
 */
using System.Collections;
using UnityEngine;

public class PassFriendDialog : DialogsParent
{
	public UILocalize description;

	public UITexture avatar1;

	public UITexture avatar2;

	public UILabel name1;

	public UILabel name2;

	public UILabel scores1;

	public UILabel scores2;

	[HideInInspector]
	public int levelNum;

	[HideInInspector]
	public FriendScore friend1;

	[HideInInspector]
	public FriendScore friend2;

	/// <summary>
	/// The delegates are cached so that the same instance that was registered can later be passed
	/// to RemoveListener.
	/// </summary>
	private EventHandlerFriend avatar1Callback;

	private EventHandlerFriend avatar2Callback;

	private float avatarSize = 74f;

	[HideInInspector]
	public PicSize PictureSize = PicSize.Normal;

	public override void InitDialog()
	{
		base.InitDialog();
		this.avatar1.enabled = false;
		this.avatar2.enabled = false;
		base.StartCoroutine(this.InitPlayers());
	}

	public override void DialogOpened()
	{
		base.DialogOpened();
	}

	private IEnumerator InitPlayers()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		// Avatar sizes are scaled by pixelSize only for this device name. Example: width 74 with
		// pixelSize 2 becomes 148.
		if (retinaProAtlasController.realDeviceName == "iPhone@2x")
		{
			this.avatar1.width = Mathf.RoundToInt((float)this.avatar1.width * GameController.Instance.pixelSize);
			this.avatar1.height = Mathf.RoundToInt((float)this.avatar1.height * GameController.Instance.pixelSize);
			this.avatar2.width = Mathf.RoundToInt((float)this.avatar2.width * GameController.Instance.pixelSize);
			this.avatar2.height = Mathf.RoundToInt((float)this.avatar2.height * GameController.Instance.pixelSize);
		}
		if (this.friend1 != null && this.friend1.friend != null)
		{
			if (!string.IsNullOrEmpty(this.friend1.friend.firstName))
			{
				// The name goes through Common.StringMaxLength with a limit of 11; a null or empty
				// name leaves the label's earlier text.
				this.name1.text = Common.StringMaxLength(this.friend1.friend.firstName, 11, string.Empty);
			}
			this.scores1.text = this.friend1.score.ToString();
			// A score of 0 shows an empty label instead of "0".
			if (this.scores1.text == "0")
			{
				this.scores1.text = string.Empty;
			}
			// A picture is requested only when fid is non-empty; the callback is passed in before
			// Refresh is called.
			if (!string.IsNullOrEmpty(this.friend1.friend.fid))
			{
				if (this.avatar1Callback == null)
				{
					this.avatar1Callback = new EventHandlerFriend(this.OnPlayerInitialized1);
				}
				this.friend1.friend.GetFriendsTexture(this.avatar1Callback);
				this.friend1.friend.Refresh();
			}
		}
		if (this.friend2 != null && this.friend2.friend != null)
		{
			if (!string.IsNullOrEmpty(this.friend2.friend.firstName))
			{
				this.name2.text = Common.StringMaxLength(this.friend2.friend.firstName, 11, string.Empty);
				// The description is filled with friend2's first name and the level number;
				// without a first name it keeps its earlier text.
				this.description.values = new string[]
				{
					this.friend2.friend.firstName,
					this.levelNum.ToString()
				};
				this.description.key = "you_passed_friend";
				this.description.Localize();
			}
			this.scores2.text = this.friend2.score.ToString();
			if (this.scores2.text == "0")
			{
				this.scores2.text = string.Empty;
			}
			if (!string.IsNullOrEmpty(this.friend2.friend.fid))
			{
				if (this.avatar2Callback == null)
				{
					this.avatar2Callback = new EventHandlerFriend(this.OnPlayerInitialized2);
				}
				this.friend2.friend.GetFriendsTexture(this.avatar2Callback);
				this.friend2.friend.Refresh();
			}
		}
		yield break;
	}

	private void OnPlayerInitialized1(Friend fr)
	{
		// Uses Unity's object truth test, so a destroyed avatar widget counts as false and no
		// coroutine starts.
		if (this.avatar1)
		{
			base.StartCoroutine(this.InitAvatar1(fr));
		}
		if (this.avatar1Callback != null)
		{
			// Removing the listener after the first notification means later notifications don't
			// restart the avatar setup; the cached delegate is kept for reuse.
			this.friend1.friend.RemoveListener(this.avatar1Callback);
		}
	}

	private IEnumerator InitAvatar1(Friend fr)
	{
		// Waits 0.1 seconds before showing and texturing the avatar.
		yield return new WaitForSeconds(0.1f);
		this.avatar1.enabled = true;
		Shader newShader = Shader.Find("Unlit/Transparent Colored");
		if (newShader == null)
		{
			Debug.LogError("[Player] [InitAvatar] Shader not found");
			this.avatar1.enabled = false;
		}
		Material newMaterial = new Material(newShader);
		// A new material is created on every call and named after the friend's fid.
		newMaterial.name = "ForAvatar" + fr.fid;
		this.avatar1.material = newMaterial;
		// This overload takes PictureSize and returns the texture used as mainTexture, unlike the
		// callback overload used in InitPlayers.
		this.avatar1.material.mainTexture = fr.GetFriendsTexture(this.PictureSize);
		yield break;
	}

	/// <summary>
	/// Does the same as OnPlayerInitialized1, for avatar2 and friend2.
	/// </summary>
	private void OnPlayerInitialized2(Friend fr)
	{
		if (this.avatar2)
		{
			base.StartCoroutine(this.InitAvatar2(fr));
		}
		if (this.avatar2Callback != null)
		{
			this.friend2.friend.RemoveListener(this.avatar2Callback);
		}
	}

	private IEnumerator InitAvatar2(Friend fr)
	{
		yield return new WaitForSeconds(0.1f);
		this.avatar2.enabled = true;
		Shader newShader = Shader.Find("Unlit/Transparent Colored");
		if (newShader == null)
		{
			Debug.LogError("[Player] [InitAvatar] Shader not found");
			this.avatar2.enabled = false;
		}
		Material newMaterial = new Material(newShader);
		newMaterial.name = "ForAvatar" + fr.fid;
		this.avatar2.material = newMaterial;
		this.avatar2.material.mainTexture = fr.GetFriendsTexture(this.PictureSize);
		yield break;
	}

	public override void DoAction(string actionType = "")
	{
		// Clicks are ignored while the base's dialogClickAllowed is false.
		if (!base.dialogClickAllowed)
		{
			Debug.Log("[Dialog] click NOT allowed");
			return;
		}
		if (actionType == "share")
		{
			this.Share();
		}
		else
		{
			UDebug.LogWarning("actionType NOT allowed. actionType = " + actionType);
		}
	}

	private void Share()
	{
		UDebug.Log("Do Share");
		// friend2 is the friend who was passed, so its fid is what gets sent along with levelNum.
		FacebookController.Instance.DoFriendPassedCall(this.friend2.friend.fid, this.levelNum);
		DialogsController.Instance.Close(base.gameObject, true);
	}
}
