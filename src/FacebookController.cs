using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's Facebook side: sign-in, the friends list, gifts sent and received as app requests,
/// and stories posted to the feed. GameController.Subscribe hooks OnLoginSuccess/OnLoginFail
/// before Initialize is called.
/// </summary>
public class FacebookController : MonoBehaviour {
	private static FacebookController instance;
	
	public static FacebookController Instance {
		get {
			if (instance == null) {
				GameObject go = new GameObject("FacebookController");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<FacebookController>();
				go.transform.parent = Common.GetControllerHolder();
			}
			return instance;
		}
	}
	
	// fid -> name
	public Dictionary<string, string> friends = new Dictionary<string, string>();
	
	public event EventHandler OnLoginSuccess;
	public event EventHandler OnLoginFail;
	
	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}
	
	public void Initialize() {
		FacebookSdk.Login(LoginCompleted);
	}
	
	void LoginCompleted(bool success) {
		if (!success) {
			UDebug.LogWarning("[FacebookController] login failed");
			if (OnLoginFail != null) OnLoginFail();
			return;
		}
		UserController.Instance.isFB = true;
		UserController.Instance.fbID = FacebookSdk.userId;
		UserController.Instance.fbNAME = FacebookSdk.userName;
		friends = FacebookSdk.GetFriends();
		GetActualGifts();
		if (OnLoginSuccess != null) OnLoginSuccess();
	}
	
	/// <summary>
	/// Rebuilds GiftsController.gifts from the app requests waiting for the player; invites are
	/// not gifts. A gift already listed keeps its object, so its received flag stays.
	/// </summary>
	public void GetActualGifts() {
		if (!FacebookSdk.isLoggedIn) return;
		List<Gift> oldGifts = GiftsController.Instance.gifts;
		List<Gift> gifts = new List<Gift>();
		foreach (FacebookAppRequest request in FacebookSdk.GetAppRequests()) {
			if (string.IsNullOrEmpty(request.data) || request.data == "invite") continue;
			Gift gift = oldGifts == null ? null : oldGifts.Find(g => g.fullID == request.id);
			if (gift == null) {
				gift = new Gift();
				gift.fullID = request.id;
				gift.fromFBID = request.fromId;
				gift.fromFBNAME = request.fromName;
				gift.name = request.data;
				gift.description = request.message;
			}
			if (gift.fromFriend == null && GameController.Instance.friends != null && GameController.Instance.friends.ContainsKey(gift.fromFBID)) {
				gift.fromFriend = GameController.Instance.friends[gift.fromFBID];
			}
			gifts.Add(gift);
		}
		GiftsController.Instance.gifts = gifts;
	}
	
	/// <summary>
	/// Sends n app requests carrying the gift ("lives", a booster key or "invite") to each friend
	/// of the comma-separated list. A gift to a friend starts a cooldown (Config.livesTimeLimit or
	/// boosterTimeLimit); while it runs, that gift to that friend is skipped.
	/// </summary>
	public void SendGiftToUser(string idsCsv, string gift, int n) {
		Dictionary<string, int> timers = GiftsController.Instance.giftsTimer;
		int now = GameController.Instance.GetTime();
		foreach (string fid in idsCsv.Split(',')) {
			if (string.IsNullOrEmpty(fid)) continue;
			string key = fid + "_" + gift;
			if (gift != "invite" && timers.ContainsKey(key) && timers[key] > now) {
				UDebug.Log("[FacebookController] " + gift + " to " + fid + " waits " + (timers[key] - now) + " s");
				continue;
			}
			string message = gift == "invite" ? UserController.Instance.fbNAME + " invites you to play" : UserController.Instance.fbNAME + " sent you a gift: " + gift;
			for (int i = 0; i < n; i++) {
				FacebookSdk.SendAppRequest(fid, message, gift);
			}
			if (gift != "invite") {
				timers[key] = now + (gift == "lives" ? Config.livesTimeLimit : Config.boosterTimeLimit);
			}
		}
	}
	
	public void DeleteAppRequest(string id) {
		FacebookSdk.DeleteAppRequest(id);
	}
	
	public void DoCompleteLevelCall(int level, int points, int stars) {
		Post(string.Empty, "Level " + level + " completed", UserController.Instance.fbNAME + " completed level " + level + " with " + points + " points and " + stars + " stars");
	}
	
	public void DoFriendPassedCall(string fid, int level) {
		string friendName = friends.ContainsKey(fid) ? friends[fid] : fid;
		Post(fid, "Friend passed", UserController.Instance.fbNAME + " passed " + friendName + " on level " + level);
	}
	
	public void DoUnlockBoosterCall(string booster) {
		Post(string.Empty, "Booster unlocked", UserController.Instance.fbNAME + " unlocked the booster " + booster);
	}
	
	public void DoUnlockCampitemCall(string campItem) {
		Post(string.Empty, "Camp item unlocked", UserController.Instance.fbNAME + " unlocked camp item " + campItem);
	}
	
	void Post(string toId, string title, string message) {
		if (!FacebookSdk.PostToFeed(toId, title, message)) {
			UDebug.LogWarning("[FacebookController] not posted (not logged in): " + title);
		}
	}
}
