/*
 * Waits until a level id is known, then reads this power-up's required level and owned count from
 * the shared GameController.boosters table to dim or light the icon and show the count. Presses
 * are timed: a press held past touchTime opens a hover tooltip from Update and makes the following
 * click do nothing, while a short tap goes on to OnClick. OnClick spends an owned item through
 * UseBooster, pays coins through BuyBooster and the server's OnBusterBought event, or opens the
 * purchase dialog; the first two routes end in DoAction, which puts the jewel field into the
 * matching mode. The clickAllowed flag, cleared on each accepted click and set again by delayed
 * AllowClick calls, blocks repeated taps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoosterIngameIconManager:MonoBehaviour {

	/// <summary>
	/// Seconds a press must last to count as long; both OnPress and Update compare against it.
	/// </summary>
	private float touchTime = 0.4f;

	public UISprite sprite;
	public UISprite spriteAnimBack;
	public UISprite background;
	
	public CountInformerManager infoManager;
	
	public Boosters boosterName;

	public TooltipManager tooltip;
	public TooltipManager tooltipHover;

	/// <summary>
	/// Set by Init; when false, the mode setters always fall back to the disabled look and OnClick
	/// only shows the unlock tip.
	/// </summary>
	[HideInInspector]
	public bool avaiable = false;
	/// <summary>
	/// Size factor applied in Init; 0 and 1 both leave sizes unchanged, while 0.8 turns a
	/// 100-pixel-wide sprite into 80.
	/// </summary>
	[HideInInspector]
	public float corrector = 0f;
	
	/// <summary>
	/// Time.time when the current press began, or 0 while nothing is held; Update treats 0 as idle.
	/// </summary>
	private float touchStarted = 0f;
	private bool specialTooltipShowed = false;
	
	private bool longTouch = false;
	
	/// <summary>
	/// Owned count read once in Init. An owned item is spent only while the live count still equals
	/// this: starting with 3, one use leaves 2, and from then on clicks go to buying instead.
	/// </summary>
	private int startUserCount = 0;

	/// <summary>
	/// Kept so BuySuccess can unsubscribe exactly this delegate.
	/// </summary>
	private EventHandler callback;

	/// <summary>
	/// Starts false, so clicks are ignored until the first AllowClick, two seconds after Init
	/// finishes.
	/// </summary>
	private bool clickAllowed = false;
	
	void Start() {
		StartCoroutine(Init());
	}
	
	IEnumerator Init() {
		// Polls at the end of each frame until the level id is nonzero, so the unlock comparison
		// below uses the real level.
		do{
			yield return new WaitForEndOfFrame();
		} while (GameLevelController.Instance.levelId == 0);
		
		if (GameController.Instance.boosters == null || !GameController.Instance.boosters.ContainsKey(boosterName.ToString())) {
			Debug.LogError("[BoosterIngameIconManager] [Init] Error! GameController.Instance.boosters is NOT INITED");
			yield break;
		}
		
		background.spriteName = "ingame_booster_background";
		sprite.spriteName = "ingame_"+boosterName.ToString();
		// On level 3 with a required level of 5, the icon is drawn at half alpha and marked
		// unavailable.
		if (GameLevelController.Instance.levelId < GameController.Instance.boosters[boosterName.ToString()].level) {
			background.alpha = 0.5f;
			sprite.alpha = 0.5f;
			sprite.MakePixelPerfect();
			avaiable = false;
		} else {
			background.alpha = 1f;
			sprite.alpha = 1f;
			background.spriteName = "ingame_booster_background";
			sprite.spriteName = "ingame_"+boosterName.ToString();
			sprite.MakePixelPerfect();
			avaiable = true;
		}
		
		startUserCount = GameController.Instance.boosters[boosterName.ToString()].userCount;
		// A count of zero leaves the informer untouched.
		if (startUserCount > 0) {
			infoManager.Count = startUserCount;
		}
		
		spriteAnimBack.transform.localScale = new Vector3(1.05f,1.05f,1f);
		
		// Zero is treated like 1, so an unset corrector does not shrink the sprites to nothing.
		if (corrector != 0f && corrector != 1f) {
			sprite.width = Mathf.RoundToInt(sprite.width*corrector);
			sprite.height = Mathf.RoundToInt(sprite.height*corrector);
			spriteAnimBack.width = Mathf.RoundToInt(spriteAnimBack.width*corrector);
			spriteAnimBack.height = Mathf.RoundToInt(spriteAnimBack.height*corrector);
		}

		Invoke("AllowClick", 2f);
	}
	
	void OnPress(bool isDown) {
		if (isDown) {
			touchStarted = Time.time;
		}
		
		else if (isDown == false) {
			
			// The long-touch decision is made at release, and OnClick reads it to ignore clicks
			// that ended a long press.
			if (Time.time - touchStarted > touchTime) {
				longTouch = true;
			} else longTouch = false;
			touchStarted = 0f;
			
			specialTooltipShowed = false;
			
			tooltipHover.Hide();
			NGUITools.SetActive(tooltipHover.gameObject, false);
			
			tooltip.Hide();
			NGUITools.SetActive(tooltip.gameObject, false);	
		}
	}
	
	void OnClick() {
		if (!clickAllowed)
			return;

		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		
		// Any open dialog blocks use, though the sound and activity ping above still happen.
		if (DialogsController.Instance.OpenedDialogs > 0)
			return;
		
		if (longTouch)
			return;
		
		if (!avaiable) {
			if (GameLevelController.Instance.levelId < GameController.Instance.boosters[boosterName.ToString()].level) {
				string[] param = new string[]{ GameController.Instance.boosters[boosterName.ToString()].level.ToString()};
				tooltip.SetText("unlock_at_level_x", param, string.Empty, string.Empty);
				tooltip.Show(transform.localPosition+new Vector3(0f, 30f, 0f)*GameController.Instance.dialogsMulty, "top", 2.5f);
			} 
			return;
		}
		
		if (!GameLevelController.Instance.inited)
			return;

		// While a power-up's field mode is on, DoAction would refuse this one after it was paid.
		if (JewelsController.Instance.boosterBombMode || JewelsController.Instance.boosterStealMode || JewelsController.Instance.boosterBreakMode || JewelsController.Instance.boosterUnlockMode || JewelsController.Instance.boosterSwapMode)
			return;

		// Cleared before every path below, and each path sets it again through a delayed
		// AllowClick.
		clickAllowed = false;

		if (GameController.Instance.boosters[boosterName.ToString()].userCount > 0 && startUserCount == GameController.Instance.boosters[boosterName.ToString()].userCount) {
			UseBooster();
			return;
		}
		
		// Coins are spent directly only when they cover the price and the purchase dialog has
		// already been shown once for this power-up, as recorded in PlayerPrefs; otherwise the
		// dialog opens and the key is set, so a later attempt with enough coins skips it.
		if (GameController.Instance.boosters[boosterName.ToString()].coinsPrice <= UserController.Instance.Coins && PlayerPrefs.HasKey("IngameBoosterUsed"+boosterName.ToString()) && PlayerPrefs.GetInt("IngameBoosterUsed"+boosterName.ToString()) == 1) {
			BuyBooster();
		} else {
			BuyBoosterDialog dialog = DialogsController.Instance.GetDialog("BuyBoosterDialog") as BuyBoosterDialog;
			dialog.boosterName = boosterName;
			dialog.boosterIconManager = this;
			DialogsController.Instance.Show(dialog.gameObject, false, true);
			PlayerPrefs.SetInt("IngameBoosterUsed"+boosterName.ToString(),1);

			Invoke("AllowClick", 2f);
		}
	}

	void AllowClick() {
		clickAllowed = true;
	}
	
	/// <summary>
	/// With true, an owned item is spent: the server is told, the count drops and the log records
	/// price 0. With false, the call follows a coin purchase and logs the coin price without
	/// touching the count.
	/// </summary>
	void UseBooster(bool removeFromGifts = true) {
		string prefix = boosterName.ToString();
		// The server call uses "destroy" for breakice, while the local table keeps the enum name.
		if (prefix == "breakice")
			prefix = "destroy";
		if (removeFromGifts) {
			ServerController.Instance.UseBooster(prefix);
			GameController.Instance.boosters[boosterName.ToString()].userCount--;
			infoManager.Count = GameController.Instance.boosters[boosterName.ToString()].userCount;
			StatsController.Instance.log_ondemand_booster(GameLevelController.Instance.levelId,0,GameController.Instance.boosters[boosterName.ToString()]);
			GameLevelController.Instance.isBuyer = true;
		} else {
			StatsController.Instance.log_ondemand_booster(GameLevelController.Instance.levelId,GameController.Instance.boosters[boosterName.ToString()].coinsPrice,GameController.Instance.boosters[boosterName.ToString()]);
			GameLevelController.Instance.isBuyer = true;
		}
		DoAction();

		// The counter is hidden one second after any use, whether owned or bought.
		Invoke("HideCounter", 1f);
		Invoke("AllowClick", 1f);
	}

	void BuyBooster() {
		// Coins are taken locally before the server request; the effect starts only when the
		// server raises OnBusterBought.
		UserController.Instance.Coins -= GameController.Instance.boosters[boosterName.ToString()].coinsPrice;;
		// A buy the server refused never raised the event, so its handler is still attached.
		if (callback != null)
			ServerController.Instance.OnBusterBought -= callback;
		callback = new EventHandler(BuySuccess);
		ServerController.Instance.OnBusterBought += callback;
		ServerController.Instance.BuyBooster(boosterName.ToString());
		// Clicks come back whatever the answer; a refused buy's answer brings the server's
		// balance, which gives back the coins taken above.
		Invoke("AllowClick", 2f);
	}

	public void BuySuccess() {
		if (callback != null)  {
			ServerController.Instance.OnBusterBought -= callback;
			callback = null;
		}
		UseBooster(false);
	}
	
	void HideCounter() {
		NGUITools.SetActive(infoManager.gameObject, false);
	}
	
	public void DoAction() {
		// Only one field mode may be active at a time; if one already is, nothing changes.
		if (JewelsController.Instance.boosterBombMode || JewelsController.Instance.boosterStealMode || JewelsController.Instance.boosterBreakMode || JewelsController.Instance.boosterUnlockMode || JewelsController.Instance.boosterSwapMode) {
			Debug.Log("Some booster is already in use");
			return;
		}
		// Each case plays the select sound, sets its mode flag, refreshes every on-demand icon,
		// then masks the field to the target jewel type: amulets for steal, standard jewels
		// otherwise.
		switch (boosterName.ToString()) {
			case "bomb":
				SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_select_booster);
				JewelsController.Instance.boosterBombMode = true;
				GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();
				JewelsController.Instance.MaskTheGameField(JewelTypes.standart, Boosters.bomb);
			break;
			case "steal":
				SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_select_booster);
				JewelsController.Instance.boosterStealMode = true;
				GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();
				JewelsController.Instance.MaskTheGameField(JewelTypes.amulet, Boosters.steal);
			break;
			case "breakice":
				SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_select_booster);
				JewelsController.Instance.boosterBreakMode = true;
				GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();
				JewelsController.Instance.MaskTheGameField(JewelTypes.standart, Boosters.breakice);
			break;
			case "unlock":
				SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_select_booster);
				JewelsController.Instance.boosterUnlockMode = true;
				GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();
				JewelsController.Instance.MaskTheGameField(JewelTypes.standart, Boosters.unlock);
			break;
			case "swap":
				SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_select_booster);
				JewelsController.Instance.boosterSwapMode = true;
				GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();
				JewelsController.Instance.MaskTheGameField(JewelTypes.standart, Boosters.swap);
			break;
			default:
				Debug.LogError("Booster action not found. Name = "+boosterName.ToString());
			break;
		}
	}

	public void SetDisabledMode() {
		sprite.color = Color.gray;
		sprite.alpha = 0.5f;
		spriteAnimBack.enabled = false;
	}

	public void SetNormalMode() {
		if (!avaiable)
		{
			SetDisabledMode();
			return;
		}
		sprite.alpha = 1f;
		sprite.color = Color.white;
		spriteAnimBack.enabled = false;
	}
	
	/// <summary>
	/// Highlighted look with the animated back shown, used while this power-up's mode is active.
	/// </summary>
	public void SetActiveMode() {
		if (!avaiable)
		{
			SetDisabledMode();
			return;
		}
		sprite.color = Color.white;
		sprite.alpha = 0.9f;
		spriteAnimBack.enabled = true;
	}
	
	void Update() {
		// Shows the hover tooltip once per press, as soon as the hold passes touchTime while still
		// down; OnPress resets the flag on release.
		if (touchStarted > 0f && !specialTooltipShowed) {
			if (Time.time - touchStarted > touchTime) {
				specialTooltipShowed = true;
				tooltipHover.boosterName = boosterName;
				tooltipHover.Init();
				Vector3 tempHoverCorrector = Vector3.zero;
				// Bomb and steal tips are shifted left, scaled by dialogsMulty like the vertical
				// offset.
				if (boosterName == Boosters.bomb) {
					tempHoverCorrector.x = -90f*GameController.Instance.dialogsMulty;
				}
				if (boosterName == Boosters.steal) {
					tempHoverCorrector.x = -25f*GameController.Instance.dialogsMulty;
				}
				tooltipHover.Show(transform.localPosition+tempHoverCorrector+new Vector3(0f, 30f, 0f)*GameController.Instance.dialogsMulty, "top", 2.5f);
				
				tooltip.Hide();
				NGUITools.SetActive(tooltip.gameObject, false);
			}
		}
	}
	
}
