using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gifts waiting for the player (filled by FacebookController.GetActualGifts) and the gift
/// cooldowns. giftsTimer holds expiry times in GameController.GetTime() seconds: keyed by gift
/// name ("lives" or a booster key) for accepting, saved as "{name}_gift_timer" prefs by
/// GiftLineManager, and by "{fid}_{gift}" for sending to a friend.
/// </summary>
public class GiftsController : MonoBehaviour {
	private static GiftsController instance;
	
	public static GiftsController Instance {
		get {
			if (instance == null) {
				GameObject go = new GameObject("GiftsController");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<GiftsController>();
				go.transform.parent = Common.GetControllerHolder();
			}
			return instance;
		}
	}
	
	public List<Gift> gifts = new List<Gift>();
	public Dictionary<string, int> giftsTimer = new Dictionary<string, int>();
	[HideInInspector]
	public bool getGiftResponce = false;
	
	void Awake() {
		// The accept cooldowns survive a restart through the prefs GiftLineManager saves.
		List<string> names = new List<string>(Enum.GetNames(typeof(Boosters)));
		names.Add("lives");
		foreach (string giftName in names) {
			if (PlayerPrefs.HasKey(giftName + "_gift_timer")) {
				giftsTimer[giftName] = PlayerPrefs.GetInt(giftName + "_gift_timer");
			}
		}
	}
	
	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}
	
	public void DeleteGift(Gift gift) {
		gifts.RemoveAll(g => g.fullID == gift.fullID);
	}
}
