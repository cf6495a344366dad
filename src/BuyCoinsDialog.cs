/*
 * Shows the store's coin packs as boxes and starts an app store purchase for the pack the player
 * picks. InitCoins binds each coin pack from the catalog to a box. A box calls BuyId with a pack
 * number, which becomes the store SKU through the "coins" plus number key. The dialog then closes
 * and a loader is shown while the store handles the purchase.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyCoinsDialog : DialogsParent {

	public UILocalize title;
	public UILocalize description;
	
	public CoinsExtraBoxManager[] extraBoxes;

	int buyId = 0;
	EventHandler OnPurchaseSuccessful;

	override public void InitDialog()
	{
		
		base.InitDialog();
		
		InitCoins();
		
	}
	
	override public void DialogOpened () 
	{
		
		base.DialogOpened();
		
	}
	
	override protected void ResetDialog() {
		
		if (GameController.Instance.sceneName == "level") {
			if (DialogsController.Instance.OpenedDialogs > 0) {
			}
		}
		
	}

	void InitCoins () {

		foreach (KeyValuePair<string, Extra> entry in GameController.Instance.extraCoins) {
			// Pack ids below 2 are skipped, and coin pack 2 goes to box 0.
			if (entry.Value.id - 2 < 0 || entry.Value.id - 1 > 13) continue;

			extraBoxes[entry.Value.id-2].type = "coins";
			extraBoxes[entry.Value.id-2].Extra = entry.Value;
			extraBoxes[entry.Value.id-2].dialog = this;

		}

	}

	public void BuyId (int id) {

		if (!dialogClickAllowed) return;
		
		buyId = id;
		
		if (GameController.Instance.sceneName == "level") {
			
		}
		
		string productSKU = GetProductSKU ();
		
		Debug.Log("[BuyExtraDialog] [Buy] sku = " + productSKU);
		
		StoreController.Instance.PurchaseProduct(productSKU, 1);
		
		DialogsController.Instance.CloseImmediately(this.gameObject);
		DialogsController.Instance.ShowLoader();
		
		// A level controller exists only during a level, so the flag marks purchases started from
		// inside a level.
		if (GameController.Instance.gameLevelController != null) {
			PlayerPrefs.SetInt("afterPurchaseFlag", 1);
		}
		
	}

	void SuccessPurchaseCallback () {

		ServerController.Instance.AddCoins (15);

		DialogsController.Instance.Close(this.gameObject, true);

	}

	string GetProductSKU () {

		// For example, buyId 3 reads the "coins3" entry; an unknown number throws
		// KeyNotFoundException.
		return GameController.Instance.extraCoins["coins" + buyId.ToString()].IdForStore;

	}
	
}
