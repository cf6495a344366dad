/*
 * Lists coin, cash or life packs, chosen by buyType, with one toggle each, and starts an app store
 * purchase for the checked pack. InitDialog clears the toggles, binds the catalog entries for the
 * chosen type to boxes and sets the title key before localizing it. Buy turns the checked toggle's
 * position into a pack number, gets the store SKU for it and hands it to StoreController.
 * SuccessPurchaseCallback sends the same type and number to the server. buyType must be set before
 * InitDialog and must not change until the purchase finishes, because every step branches on it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuyExtraDialog : DialogsParent {
	
	public UILocalize title;
	public UILocalize description;
	public BuyExtraButtonManager button;
	public string buyType;
	public UIToggle[] checkBoxes;
	
	public ExtraBoxManager[] extraBoxes;
	
	int buyId = 0;
	
	EventHandler OnPurchaseSuccessful;
	
	override public void InitDialog () {
		
		base.InitDialog();

		// Clearing first means each Init method's default check is the only one set.
		ResetCheckboxes();


		if (buyType == "coins") {
			InitCoins();
		}

		if (buyType == "cash") {
			InitCash();
		}
		if (buyType == "lives") {
			InitLives();
		}

		title.Localize();
		
	}
	
	override public void DialogOpened () {
		
		base.DialogOpened();
		
		if (GameController.Instance.sceneName == "level") {
			StartCoroutine(PauseInMoment(true));
		}

	}
	
	IEnumerator PauseInMoment (bool status = true) {
		
		yield return new WaitForEndOfFrame();
	}
	
	override protected void ResetDialog() {
		
		if (GameController.Instance.sceneName == "level") {
			if (DialogsController.Instance.OpenedDialogs > 0) {
			}
		}
		
	}
	
	public void ResetCheckboxes () {
		
		for (int i = 0; i < checkBoxes.Length; i++) {
			checkBoxes[i].value = false;
		}
		
	}
	
	void InitCoins () {
		
		title.key = "Dialogs.BuyExtra.TitleCoins";
		
		foreach (KeyValuePair<string,Extra> entry in GameController.Instance.extraCoins) {
			
			// Coin pack ids 1 to 14 fill boxes 0 to 13.
			if (entry.Value.id - 1 < 0 || entry.Value.id - 1 > 13) continue;
			
			extraBoxes[entry.Value.id-1].type = buyType;
			extraBoxes[entry.Value.id-1].Extra = entry.Value;
			extraBoxes[entry.Value.id-1].dialog = this;
			
		}
		
		checkBoxes[0].value = true;
		
	}
	
	void InitCash () {
		
		title.key = "Dialogs.BuyExtra.TitleCash";
		
		foreach (KeyValuePair<string,Extra> entry in GameController.Instance.extraCash) {
			
			// Cash ids 7 to 14 fill boxes 0 to 7.
			if (entry.Value.id - 7 < 0 || entry.Value.id > 14) continue;
			
			extraBoxes[entry.Value.id-7].type = buyType;
			extraBoxes[entry.Value.id-7].Extra = entry.Value;
			extraBoxes[entry.Value.id-7].dialog = this;
			
			
		}
		
		// This runs after the loop, so box 4 always ends up holding "cash16", even when a catalog
		// entry was placed there.
		extraBoxes[4].type = buyType;
		extraBoxes[4].Extra = GameController.Instance.extraCash["cash16"];
		extraBoxes[4].dialog = this;
		
	}
	
	void InitLives () {
		
		title.key = "Dialogs.BuyExtra.TitleLives";
		
		foreach (KeyValuePair<string,Extra> entry in GameController.Instance.extraLives) {
			
			// Life packs go to box id minus 11, so "lives11" is box 0; pack ids below 11 would
			// give a negative index and throw.
			int id = entry.Value.id - 11;
			
			// The first pass shows every life box again, since an earlier open may have hidden
			// some; the second pass then hides or binds them.
			NGUITools.SetActive(extraBoxes[id].gameObject, true);
			NGUITools.SetActive(checkBoxes[id].gameObject, true);
			
		}
		
		foreach (KeyValuePair<string,Extra> entry in GameController.Instance.extraLives) {
			
			int id = entry.Value.id - 11;
			
			if (UserController.Instance.unlimTimeLeft > 0) {
				NGUITools.SetActive(extraBoxes[id].gameObject, false);
				NGUITools.SetActive(checkBoxes[id].gameObject, false);
			} else {
				extraBoxes[id].type = "lives";
				extraBoxes[id].Extra = entry.Value;
				extraBoxes[id].dialog = this;
				
				// When lives are full, box 3 and its toggle are turned off.
				if (id == 0 && UserController.Instance.maxLives == UserController.Instance.lives) {

					NGUITools.SetActive(checkBoxes[3-id].gameObject, false);
					extraBoxes[3-id].Disable();

				}

				// With maxLives of 8 or more, box 2 and its toggle are turned off.
				if (id == 1 && UserController.Instance.maxLives >= 8) {

					NGUITools.SetActive(checkBoxes[3-id].gameObject, false);
					extraBoxes[3-id].Disable();

				}
				
			}
			
		}
		
		checkBoxes[0].value = true;
		
		if (UserController.Instance.unlimTimeLeft > 0) {

			description.key = "Dialogs.BuyExtra.UnlimitedLivesAlready";
			NGUITools.SetActive(description.gameObject, true);
			// During unlimited lives every pack is hidden and the buy button is turned off.
			button.Active = false;
		} else {
			button.Active = true;
			NGUITools.SetActive(description.gameObject, false);
		}
		
	}
	
	public void Buy () {
		
		if (!dialogClickAllowed) return;
		
		int selectedBoxId = 0;
		// The loop does not stop at the first match, so if several toggles are on, the last one
		// decides.
		for (int i = 0; i < checkBoxes.Length; i++) {
			if (checkBoxes[i].value == true) {
				selectedBoxId = i + 1;
			}
		} 
		
		if (selectedBoxId < 1) {
			Debug.LogError("[BuyExtraDialog] Buy Error. Cannot find selected box.");
			return;
		}
		
		buyId = selectedBoxId;
		
		if (buyType == "coins") {
			buyId = 6 - selectedBoxId;
		}
		if (buyType == "cash") {
			buyId = 11 - selectedBoxId;
		}
		if (buyType == "lives") {
			buyId = 15 - selectedBoxId;
		}
		
		// Coins and cash are assigned a second time here, so these lines decide their final
		// numbers. Coins: toggle 2 gives 5 and toggle 6 gives 1, while toggle 1 gives 6, which
		// becomes pack 15. Cash: toggle 2 gives 10 and toggle 5 gives 7, while toggle 1 gives 11,
		// which becomes pack 16. Lives keep 15 minus the toggle, so toggle 1 gives 14 and toggle 4
		// gives 11.
		if (buyType == "coins") {
			buyId = 7 - selectedBoxId;

			if (buyId > 5) buyId = 15;
		}
		
		if (buyType == "cash") {
			buyId = 12 - selectedBoxId;
			if (buyId > 10) buyId = 16;
		}
		
		if (GameController.Instance.sceneName == "level") {
			
		}
		
		string productSKU = GetProductSKU ();
		
		Debug.Log("[BuyExtraDialog] [Buy] sku = " + productSKU);
		
		StoreController.Instance.PurchaseProduct(productSKU, 1);
		
		DialogsController.Instance.CloseImmediately(this.gameObject);
		DialogsController.Instance.ShowLoader();

	}
	
	void SuccessPurchaseCallback () {
		
		if (buyType == "coins") {
			ServerController.Instance.BuyExtraCoins(buyId);
		}
		
		if (buyType == "cash") {
			ServerController.Instance.BuyExtraCash(buyId);
		}
		
		if (buyType == "lives") {
			ServerController.Instance.BuyExtraLives(buyId);
		}
		
		if (GameController.Instance.sceneName == "level") {

		}		
		
		DialogsController.Instance.Close(this.gameObject, true);
		
	}
	
	string GetProductSKU () {
		
		if (buyType == "coins") {
			return GameController.Instance.extraCoins["coins" + buyId.ToString()].IdForStore;
		} else if (buyType == "cash") {
			return GameController.Instance.extraCash["cash" + buyId.ToString()].IdForStore;
		} else if (buyType == "lives") {
			return GameController.Instance.extraLives["lives" + buyId.ToString()].IdForStore;
		} else {
			// An unknown buyType gives an empty SKU.
			return string.Empty;
		}
		
	}
	
}
