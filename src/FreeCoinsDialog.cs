using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using BRIDAVEX.DataModel.Common;
using BRIDAVEX.Client.Server.Common;

/// <summary>
/// Reward dialog that credits Config.free_coins_amount once per click-through and flies a coin icon
/// to the top-left corner before closing.
/// </summary>
public class FreeCoinsDialog : DialogsParent {
	
	public UILocalize bonusCoins;
	public UIPanel animateCoin;
	
	public override void InitDialog() {
		base.InitDialog();
		dialogClickAllowed = true;
		
		float secondsF = Config.free_coins_timer;  
		// The cast binds to secondsF before the division, so this is integer division and drops
		// leftover seconds: 150 seconds shows as 2 minutes.
		int minutes = (int)secondsF/60;
		string minString = minutes.ToString();
		
		bonusCoins.values = new string[] {Config.free_coins_amount.ToString(), minString};
		bonusCoins.key = "alert_freeCoin_body";
		bonusCoins.Localize();
	}
	
	public override void DialogOpened() {
		base.DialogOpened();
	}
	
	public override void DoAction(string actionType = "") {
		if (dialogClickAllowed) {
			// Cleared before the coroutine starts so repeated taps cannot credit, log or animate
			// the reward more than once.
			dialogClickAllowed = false;
			
			StartCoroutine(AnimateBonus());
		}
	}
	
	IEnumerator AnimateBonus() {
		StatsController.Instance.log_free_coins(Config.free_coins_amount);

		// Let the server know we've gotten the coins
		ServerController.Instance.AddCoins(Config.free_coins_amount);
		
		AnimateCoin();
		// Waits longer than the 0.4 s tween so the coin reaches the corner before the dialog
		// closes.
		yield return new WaitForSeconds(1.0f);
		
		DialogsController.Instance.Close(gameObject);
	}
	
	private void AnimateCoin() {
		NGUITools.SetActive(animateCoin.gameObject, true);
		animateCoin.enabled = true;

		animateCoin.transform.localPosition = Vector3.zero;
	
		// Top-left corner in local units, inset by 30 scaled by dialogsMulty. With a 1024x768
		// screen and multiplier 1 this is (-482, 354).
		Vector3 end = new Vector3(
			GameController.Instance.screenWidth /2*(-1) + 30 * GameController.Instance.dialogsMulty,
			GameController.Instance.screenHeight /2 - 30 * GameController.Instance.dialogsMulty,
			animateCoin.transform.localPosition.z
		);
		
		Hashtable h = new Hashtable();
		h.Add("position", end);
		h.Add("islocal", true);
		h.Add("time", 0.4f);
		h.Add("easetype", iTween.EaseType.easeInOutCubic);
		h.Add("oncompletetarget", gameObject);
		// iTween calls this by name on oncompletetarget, so renaming the method silently stops the
		// coin from being hidden.
		h.Add("oncomplete", "CoinIconMoveFinish");
		h.Add("oncompleteparams", animateCoin.gameObject);

		iTween.MoveTo(animateCoin.gameObject, h);
	}
	
	private void CoinIconMoveFinish(GameObject go) {
		animateCoin.enabled = false;

		NGUITools.SetActive(animateCoin.gameObject, false);
	}
	
	private void CashIconMoveFinish(GameObject go) {
		Destroy(go);
	}
	
	protected override void InitSpecialElements() {
	}
}
