/*
 * Shows one received gift in the gifts dialog and handles its button. Each line is in one of four
 * modes. In "get" the gift can be accepted. "sendback" means it has been accepted and can be
 * returned. "full" means lives are already at maximum. "timer" means the last gift of the same
 * kind was accepted too recently. InitMode picks the mode and InitLineByMode draws the button and
 * text for it. Both run again on lives or booster refresh events, from Update, and after
 * accepting. Clicks pass through dialog.clickAllowed, which GetGift holds false while it waits for
 * the server.
 */
using System.Collections;
using UnityEngine;

public class GiftLineManager : MonoBehaviour {

	public UIPanel giftLinePanel;
	public BoxCollider giftLineCollider;
	public UITexture avatar;
	public Material defMaterial;
	public UISprite giftSprite;
	public UILabel title;
	public UILocalize description;
	public UISprite button;
	public UILocalize buttonTitle;
	public GameObject loading;

	public Gift gift;
	[HideInInspector]
	public GiftsDialog dialog;
	[HideInInspector]
	public int num;
	/// <summary>
	/// This is subscribed to either the lives-refresh or the boosters-inited event, depending on
	/// the gift name. OnEnable and OnDisable use the same choice to subscribe and unsubscribe.
	/// </summary>
	EventHandler giftCallback;
	/// <summary>
	/// One of "get", "sendback", "full" or "timer". It is null until InitMode runs.
	/// </summary>
	string mode;
	EventHandlerFriend avatarCallback;
	/// <summary>
	/// The Time.time of the last countdown redraw. Update uses it to refresh the timer label at
	/// most every 0.2 seconds.
	/// </summary>
	float lastTimerUpdate;

	void Awake () {
		giftLinePanel.enabled = false;
		// The collider is scaled by the same factor as the dialog, so the clickable area matches
		// the drawn line.
		giftLineCollider.size *= GameController.Instance.dialogsMulty;
		giftLineCollider.center *= GameController.Instance.dialogsMulty;
		StartCoroutine(EnablePanel());
	}

	/// <summary>
	/// After 0.2 seconds the panel is shown only when there are fewer than four gifts in total and
	/// this line's num is below 4. Otherwise the UIPanel component is destroyed.
	/// </summary>
	IEnumerator EnablePanel () {
		yield return new WaitForSeconds(0.2f);
		if (GiftsController.Instance.gifts.Count < 4) {
			if (num < 4) {
				giftLinePanel.enabled = true;
			} else {
				Destroy(giftLinePanel);
			}
		} else {
			Destroy(giftLinePanel);
		}
	
		yield return new WaitForSeconds(0.2f);
		title.width = (int)(250f * GameController.Instance.dialogsMulty);
		description.GetComponent<UILabel>().width = (int)(250f * GameController.Instance.dialogsMulty);
	}

	/// <summary>
	/// gift must be set before this is called. The avatar uses defMaterial until the friend's
	/// texture arrives. When there is no sender, the material is cleared at once.
	/// </summary>
	public void Init () {
		UDebug.Log("name = " + gift.name);
		avatar.material = defMaterial;
		avatar.shader = Shader.Find("Unlit/Transparent Colored");
		if (gift.fromFriend != null) {
			if (avatarCallback == null) {
				avatarCallback = OnPlayerInitialized;
			}
			gift.fromFriend.GetFriendsTexture(avatarCallback);
			gift.fromFriend.Refresh();
		} else {
			avatar.material = null;
		}

		InitMode();
		InitLineByMode();
	}

	/// <summary>
	/// Clicks are ignored while an accept is in progress. Only "get" locks further clicks. The
	/// "full" and "timer" modes just explain why the gift cannot be taken yet.
	/// </summary>
	public void DoAction () {
		if (!dialog.clickAllowed) {
			return;
		}
		if (mode == "get") {
			dialog.clickAllowed = false;
			StartCoroutine(GetGift());
		} else if (mode == "sendback") {
			SendGiftBack();
		} else if (mode == "full") {
			SimpleMessageDialog messageDialog = DialogsController.Instance.GetSimpleMessageDialog();
			messageDialog.title = "TitleFullGifts";
			messageDialog.message = "DescriptionFullGifts";
			DialogsController.Instance.Show(messageDialog.gameObject);
		} else if (mode == "timer") {
			SimpleMessageDialog messageDialog = DialogsController.Instance.GetSimpleMessageDialog();
			messageDialog.title = "TitleTimerGifts";
			messageDialog.message = "DescriptionTimerGifts";
			DialogsController.Instance.Show(messageDialog.gameObject);
		}
	}

	IEnumerator GetGift () {
		// The line switches to "sendback" and the gift is marked received before the server
		// answers, so the line redraws at once.
		mode = "sendback";
		gift.received = true;
		InitLineByMode();
		FacebookController.Instance.DeleteAppRequest(gift.fullID);
		// The server is asked for lives, or for a booster the user holds fewer than
		// Config.boostersLimit of. Otherwise the response flag is set to true, so the wait below
		// ends immediately.
		if (gift.name == "lives") {
			GiftsController.Instance.getGiftResponce = false;
			ServerController.Instance.GetGift(gift.name, gift.fromFBID);
		} else if (GameController.Instance.boosters.ContainsKey(gift.name) && GameController.Instance.boosters[gift.name].userCount < Config.boostersLimit) {
			GiftsController.Instance.getGiftResponce = false;
			ServerController.Instance.GetGift(gift.name, gift.fromFBID);
		} else {
			GiftsController.Instance.getGiftResponce = true;
		}

		int respCounter = 0;
		// The flag is polled every 0.1 seconds. Once the count passes 100 polls, about 10 seconds,
		// an error is logged on each further poll and waiting goes on.
		while (!GiftsController.Instance.getGiftResponce) {
			yield return new WaitForSeconds(0.1f);
			respCounter++;
			if (respCounter > 100) {
				Debug.LogError("[GiftLineManager] [GetGift] error. No responce from server.");
			}
		}

		if (gift.name == "lives") {
			ServerController.Instance.RefreshLives();
			// The cooldown end is the current time plus the limit for the gift's kind. It is kept
			// both in GiftsController.giftsTimer and in PlayerPrefs under "<name>_gift_timer".
			// InitMode reads the stored value to put later gifts of this kind into "timer" mode.
			GiftsController.Instance.giftsTimer[gift.name] = GameController.Instance.GetTime() + Config.livesTimeLimit;
			PlayerPrefs.SetInt(gift.name + "_gift_timer", GiftsController.Instance.giftsTimer[gift.name]);
			PlayerPrefs.Save();
			ServerController.Instance.OnLivesInitedFake();
		} else {
			ServerController.Instance.RefreshItems();
			GiftsController.Instance.giftsTimer[gift.name] = GameController.Instance.GetTime() + Config.boosterTimeLimit;
			PlayerPrefs.SetInt(gift.name + "_gift_timer", GiftsController.Instance.giftsTimer[gift.name]);
			PlayerPrefs.Save();
			GameController.Instance.OnBoostersInitedFake();
		}
		GiftsController.Instance.DeleteGift(gift);
		GameController.Instance.giftsIcon.SetCount(GiftsController.Instance.gifts.Count);
		yield return new WaitForSeconds(0.5f);

		// The extra 0.5-second wait keeps other lines unclickable briefly after the counts update.
		dialog.clickAllowed = true;
	}

	void SendGiftBack () {
		FacebookController.Instance.SendGiftToUser(gift.fromFBID, gift.name, 1);
		dialog.RemoveLine(gameObject);
	}

	/// <summary>
	/// Modes are checked in this order: "get" by default, "full" when lives are at maximum (lives
	/// gifts only), then "timer" while the stored cooldown end is still in the future. "sendback"
	/// overrides all of them once the gift has been received. The event subscription is made only
	/// the first time.
	/// </summary>
	void InitMode () {
		mode = "get";
		if (gift.name == "lives") {
			giftSprite.spriteName = "gift_extra_lives_icon";
			if (UserController.Instance.lives >= UserController.Instance.maxLives) {
				mode = "full";
			}
			if (giftCallback == null) {
				giftCallback = LivesRefreshed;
				ServerController.Instance.OnLivesRefresh += giftCallback;
			}
		} else {
			giftSprite.spriteName = "gift_" + gift.name + "_icon";
			if (giftCallback == null) {
				giftCallback = BoostersRefreshed;
				GameController.Instance.OnBoostersInited += giftCallback;
			}
		}
		if (gift.fromFriend != null && !string.IsNullOrEmpty(gift.fromFriend.name)) {
			title.text = "From " + gift.fromFriend.name;
		}
		if (mode == "get") {
			if (GiftsController.Instance.giftsTimer != null && GiftsController.Instance.giftsTimer.ContainsKey(gift.name)) {
				UDebug.Log("Gift [this.gift.name] GameController.Instance.GetTime() - GiftsController.Instance.giftsTimer[this.gift.name] = " + (GameController.Instance.GetTime() - GiftsController.Instance.giftsTimer[gift.name]));
				if (gift.name == "lives") {
					UDebug.Log("Config.livesTimeLimit = " + Config.livesTimeLimit);
					// Current time minus the stored end is negative while the cooldown is still
					// running. For example, 1000 − 1300 = −300 gives "timer".
					if (GameController.Instance.GetTime() - GiftsController.Instance.giftsTimer[gift.name] < 0) {
						mode = "timer";
					}
				} else {
					if (GameController.Instance.GetTime() - GiftsController.Instance.giftsTimer[gift.name] < 0) {
						mode = "timer";
					}
				}
			}
		}
		if (gift.received) {
			mode = "sendback";
		}

		// Resizing happens once per sprite, because mAllowCorrection is cleared afterwards. The
		// sprite is scaled to 1.1 times the avatar height. For example, an avatar of 50 and a
		// sprite of 40 give a factor of 1.375, so the sprite becomes 55 pixels high.
		if (giftSprite.mAllowCorrection) {
			giftSprite.MakePixelPerfect();
			int spriteSize = giftSprite.height;
			int avatarSize = avatar.height;
			if (retinaProAtlasController.realDeviceName == "iPhone@2x") {
				avatarSize = 50;
			}
			UDebug.Log("avatarSize = " + avatarSize);
			float sizeCoef = avatarSize  * 1.1f / spriteSize;
			giftSprite.width = Mathf.RoundToInt(giftSprite.width * sizeCoef);
			giftSprite.height = Mathf.RoundToInt(giftSprite.height * sizeCoef);
			giftSprite.mAllowCorrection = false;
		}
	}

	/// <summary>
	/// The description defaults to the accept-and-send-back text. "full" greys the button to half
	/// alpha and shows the max-lives text. "timer" clears the button key, and Update fills in the
	/// countdown.
	/// </summary>
	void InitLineByMode () {
		description.key = "accept_and_send_back";
		if (mode == "get") {
			button.alpha = 1f;
			buttonTitle.key = "btn_accept";
		}
		if (mode == "full") {
			buttonTitle.key = "btn_accept";
			button.alpha = 0.5f;
			description.key = "text_maxLives";
		}
		if (mode == "sendback") {
			buttonTitle.key = "btn_sendback";
			button.alpha = 1f;
		}
		if (mode == "timer") {
			buttonTitle.key = string.Empty;
			button.alpha = 1f;
		}
		buttonTitle.Localize();
		description.Localize();
		UDebug.Log("this.mode = " + mode);
	}

	/// <summary>
	/// Each call multiplies the avatar's width and height by dialogsMulty, and the listener is
	/// removed afterwards.
	/// </summary>
	void OnPlayerInitialized (Friend fr) {
		if (avatar) {
			avatar.enabled = false;
			avatar.material = null;
			avatar.mainTexture = fr.GetFriendsTexture();
			UDebug.Log("this.avatar.mainTexture.height = " + avatar.mainTexture.height);
			avatar.shader = Shader.Find("Unlit/Transparent Colored");
			avatar.width = Mathf.RoundToInt(avatar.width * GameController.Instance.dialogsMulty);
			avatar.height = Mathf.RoundToInt(avatar.height * GameController.Instance.dialogsMulty);
			avatar.enabled = true;
			StartCoroutine(ReinitAvatarTexture());
		}
		if (avatarCallback != null) {
			gift.fromFriend.RemoveListener(avatarCallback);
		}
	}

	/// <summary>
	/// After two frames, if the avatar's scale has collapsed to zero on either axis, the scale is
	/// reset to one. The widget is then hidden for two more frames before being shown again.
	/// </summary>
	IEnumerator ReinitAvatarTexture () {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if (avatar.transform.localScale.x == 0f || avatar.transform.localScale.y == 0f) {
			avatar.transform.localScale = Vector3.one;
			avatar.enabled = false;
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			avatar.enabled = true;
		}
	}

	void LivesRefreshed () {
		InitMode();
		InitLineByMode();
	}

	void BoostersRefreshed () {
		InitMode();
		InitLineByMode();
	}

	/// <summary>
	/// The isAlive checks keep the singletons from being touched when they no longer exist. The
	/// lives event is used for lives gifts, and the boosters event for every other gift.
	/// </summary>
	void OnDisable () {
		if (gift != null && gift.name == "lives" && giftCallback != null && ServerController.isAlive) {
			ServerController.Instance.OnLivesRefresh -= giftCallback;
		} else if (giftCallback != null && GameController.isAlive) {
			GameController.Instance.OnBoostersInited -= giftCallback;
		}
	}

	void OnEnable () {
		if (gift != null && gift.name == "lives" && giftCallback != null && ServerController.isAlive) {
			ServerController.Instance.OnLivesRefresh += giftCallback;
		} else if (giftCallback != null && GameController.isAlive) {
			GameController.Instance.OnBoostersInited += giftCallback;
		}
	}

	void Start () {
		NGUITools.SetActive(loading, false);
	}

	void Update () {
		if (mode == "timer") {
			if (Time.time - lastTimerUpdate >= 0.2f) {
				lastTimerUpdate = Time.time;
				// The seconds left are split into h:mm:ss. For example, 3725 gives minutes 62,
				// hours 1 and seconds 5, then minutes 2, shown as "1:02:05". At zero the line
				// recomputes its mode.
				int timeLeft = GiftsController.Instance.giftsTimer[gift.name] - GameController.Instance.GetTime();
				if (timeLeft <= 0) {
					buttonTitle.postFixValue = string.Empty;
					InitMode();
					InitLineByMode();
					return;
				}
				int minutes = timeLeft / 60;
				int hours = minutes / 60;
				int seconds = timeLeft - minutes * 60;
				minutes -= hours * 60;
				string strMinutes = minutes.ToString();
				if (strMinutes.Length == 1) {
					strMinutes = "0" + strMinutes;
				}
				string strSeconds = seconds.ToString();
				if (strSeconds.Length == 1) {
					strSeconds = "0" + strSeconds;
				}
				buttonTitle.value = string.Empty;
				buttonTitle.key = string.Empty;
				buttonTitle.value = hours.ToString() + ":" + strMinutes + ":" + strSeconds;
				buttonTitle.Localize();
			}
		}
		// A lives gift in "get" mode is checked every frame, so it turns "full" as soon as lives
		// reach the maximum.
		if (mode == "get") {
			if (gift.name == "lives" && UserController.Instance.lives >= UserController.Instance.maxLives) {
				LivesRefreshed();
			}
		}
	}
}
