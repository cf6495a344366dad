/*
 * Shows life packs that can be bought through the app store, or a notice during an unlimited-lives
 * period. InitLives binds each life pack to a box, or hides the boxes, and sizes the notice text
 * once. A box calls BuyId, which records that a buy was started, closes the dialog and starts the
 * store purchase. When the dialog resets outside a level, a player who did not buy is sent to the
 * "PromoNoLives" scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyLivesDialog : DialogsParent {

	public UILocalize title;
	public UILocalize description;
	
	public LivesExtraBoxManager[] extraBoxes;

	int buyId = 0;

	/// <summary>
	/// Stays true for the life of this dialog object, so the notice label is scaled only on the
	/// first open, not every time it is shown.
	/// </summary>
	bool descriptionSizeFixed = false;

	EventHandler OnPurchaseSuccessful;

	bool isBuyer = false;

	override public void InitDialog()
	{
		
		base.InitDialog();
		
		InitLives();

		title.Localize();
		
	}
	
	override public void DialogOpened () 
	{
		
		base.DialogOpened();
		
	}
	
	override protected void ResetDialog() {
		
		if (GameController.Instance.sceneName == "level") {
			if (DialogsController.Instance.OpenedDialogs > 0) {
			}
		} else {
			// isBuyer is set only by BuyId, so closing without choosing a pack outside a level
			// loads the promo scene.
			if (!isBuyer) {
				Application.LoadLevel("PromoNoLives");
			}
		}
		// Cleared on every reset so the next open starts as a non-buyer.
		isBuyer = false;
		
	}

	void InitLives () {

		int i = 0;

		foreach (KeyValuePair<string,Extra> entry in GameController.Instance.extraLives) {
			i ++;
			// "lives11" maps to box 0; ids below 11 would give a negative index.
			int id = entry.Value.id - 11;
			
			NGUITools.SetActive(extraBoxes[id].gameObject, true);
		}

		foreach (KeyValuePair<string,Extra> entry in GameController.Instance.extraLives) {
		
			int id = entry.Value.id - 11;

			if (UserController.Instance.unlimTimeLeft > 0) {
				NGUITools.SetActive(extraBoxes[id].gameObject, false);
			} else {
				extraBoxes[id].type = "lives";
				extraBoxes[id].Extra = entry.Value;
				extraBoxes[id].dialog = this;
				
				// Full lives turn off box 3; maxLives of 8 or more turns off box 2.
				if (id == 0 && UserController.Instance.maxLives == UserController.Instance.lives) {
					extraBoxes[3-id].Disable();
				}

				if (id == 1 && UserController.Instance.maxLives >= 8) {
					extraBoxes[3-id].Disable();
				}
				
			}
			
		}

		if (UserController.Instance.unlimTimeLeft > 0) {
			
			description.key = "lives_unlimited";
			NGUITools.SetActive(description.gameObject, true);
			
			if (!descriptionSizeFixed) {
				
				descriptionSizeFixed = true;
				
				UILabel label = description.gameObject.GetComponent<UILabel>();
				
				label.width = Mathf.RoundToInt(label.width * GameController.Instance.dialogsMulty);
				label.height = Mathf.RoundToInt(label.height * GameController.Instance.dialogsMulty);

				if (retinaProAtlasController.currentDeviceName == "iPhone@2x") {
					// On "iPhone@2x" the font is halved after the multiplier is applied to the
					// label size.
					label.fontSize = Mathf.RoundToInt(label.fontSize * 0.5f);
				}
			}
		} else {
			NGUITools.SetActive(description.gameObject, false);
		}


	}
	
	public void BuyId (int id) {
		
		UDebug.Log("id = " + id);
		
		isBuyer = true;
		buyId = id;
		
		string productSKU = GetProductSKU ();
		
		Debug.Log("[BuyExtraDialog] [Buy] sku = " + productSKU);
		
		StoreController.Instance.PurchaseProduct(productSKU, 1);
		
		DialogsController.Instance.CloseImmediately(this.gameObject);
		DialogsController.Instance.ShowLoader();
		
	}

	void SuccessPurchaseCallback () {

		ServerController.Instance.BuyExtraLives (buyId);

		DialogsController.Instance.Close(this.gameObject, true);

	}

	string GetProductSKU () {

		// For example, buyId 12 reads the "lives12" catalog entry.
		return GameController.Instance.extraLives["lives" + buyId.ToString()].IdForStore;

	}
	
}
