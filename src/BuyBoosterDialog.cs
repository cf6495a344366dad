/*
 * Shows an in-level offer to buy one booster, or extra moves, with coins. InitDialog fills in the
 * icon, price, description and coin counter from the booster catalog. A "purchase" action takes
 * the price from the local balance and asks the server to record the buy. When the server raises
 * OnBusterBought, BuySuccess applies the booster and closes the dialog. The handler stays
 * subscribed only from the purchase until that event or a reset, so a reply that comes after the
 * dialog resets never reaches it.
 */
using UnityEngine;

public class BuyBoosterDialog : DialogsParent {
	
	public UISprite boosterSprite;
	public UILabel priceText;
	public UILocalize boosterDescription;
	
	public BoxCollider buyButtonCollider;
	
	public CoinsButtonManager coinsButton;
	
	[HideInInspector] public Boosters boosterName;
	
	[HideInInspector] public BoosterIngameIconManager boosterIconManager;
	
	EventHandler callback;
	
	override public void InitDialog () {
		
		base.InitDialog();
		
		// Icons follow the "ingame_" plus enum name pattern, except extra moves, which has its own
		// sprite.
		boosterSprite.spriteName = "ingame_" + boosterName.ToString();
		
		if (boosterName == Boosters.extra_moves_ingame) {
			boosterSprite.spriteName = "gift_addmoves_icon";
		}
		
		// MakePixelPerfect resets the sprite to its atlas size first, so the 20% enlargement below
		// is taken from that size each time, for example 50 px becomes 60, rather than growing on
		// every open.
		boosterSprite.MakePixelPerfect();
		priceText.text = GameController.Instance.boosters[boosterName.ToString()].coinsPrice.ToString();
		
		boosterSprite.width = Mathf.RoundToInt(boosterSprite.width * 1.2f);
		boosterSprite.height = Mathf.RoundToInt(boosterSprite.height * 1.2f);
		
		string name = boosterName.ToString();
		// The breakice booster's text is stored under "destroy_description".
		if (name == "breakice") name = "destroy";
		
		boosterDescription.key = name + "_description";
		
		if (boosterName == Boosters.extra_moves_ingame) {
			boosterDescription.key = "alert_movesout_body";
		}
		
		boosterDescription.Localize();
		
		coinsButton.Counter = UserController.Instance.Coins;
	}
	
	override public void DialogOpened () {
		
		base.DialogOpened();
		
		buyButtonCollider.enabled = true;
		
	}
	
	override public void DoAction (string actionType = "") {
		
		// dialogClickAllowed comes from DialogsParent and drops clicks while the dialog may not
		// take input.
		if (!dialogClickAllowed) {
			Debug.Log("[Dialog] click NOT allowed");
			return;
		}
		
		if (actionType == "purchase") {
			PurchaseBooster();
		} else if (actionType == "cancel") {
			ResumeLevel();
		} else {
			Debug.LogWarning("[BuyBoosterDialog] [DoAction] actionType NOT allowed. actionType = " + actionType);
		}
		
	}
	
	void ResumeLevel () {
		
		DialogsController.Instance.Close(this.gameObject, true);
		
	}
	
	void PurchaseBooster () {
		
		if (GameController.Instance.boosters[boosterName.ToString()].coinsPrice <= UserController.Instance.Coins) {

			// Coins are deducted locally right away, before the server confirms.
			UserController.Instance.Coins -= GameController.Instance.boosters[boosterName.ToString()].coinsPrice;
			
			
			callback = new EventHandler(BuySuccess);
			ServerController.Instance.OnBusterBought += callback;
			ServerController.Instance.BuyBooster(boosterName.ToString());
			
			// The buy button stays disabled until DialogOpened runs again, so a second tap cannot
			// charge twice.
			buyButtonCollider.enabled = false;
			
		} else {
			NeedCoinsDialog needCoinsDialog = DialogsController.Instance.GetDialog("NeedCoinsDialog") as NeedCoinsDialog;
			DialogsController.Instance.Show(needCoinsDialog.gameObject, true, true);
		}
		
	}
	
	public void BuySuccess () {
		
		if (callback != null) {
			ServerController.Instance.OnBusterBought -= callback;
			callback = null;
		}
		
		// A booster opened from an in-game icon is applied through that icon; extra moves have no
		// icon and are handled in the branch below.
		if (boosterIconManager != null) {
			boosterIconManager.DoAction();
			StatsController.Instance.log_ondemand_booster(GameLevelController.Instance.levelId, GameController.Instance.boosters[boosterName.ToString()].coinsPrice, GameController.Instance.boosters[boosterName.ToString()]);
			GameLevelController.Instance.isBuyer = true;
		} else if (boosterName == Boosters.extra_moves_ingame) {
			
			// Adds one more than Config.extra_moves, then calls MinusMove on the moves counter.
			GameLevelController.Instance.movesLeft += Config.extra_moves + 1;
			
			GameLevelController.Instance.movesCounter.MinusMove();
			StatsController.Instance.log_ondemand_booster(GameLevelController.Instance.levelId, GameController.Instance.boosters[boosterName.ToString()].coinsPrice, GameController.Instance.boosters[boosterName.ToString()]);
			GameLevelController.Instance.isBuyer = true;
		}
		
		DialogsController.Instance.Close(this.gameObject, true);
	}
	
	override protected void ResetDialog () {
		
		// Unsubscribes a purchase still waiting on the server.
		if (callback != null) {
			ServerController.Instance.OnBusterBought -= callback;
			callback = null;
		}
		
	}
	
}
