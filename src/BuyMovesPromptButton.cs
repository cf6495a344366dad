/*
 * Buys the extra-moves booster for cash from a prompt dialog. With enough cash, the price is
 * deducted locally, a handler is subscribed to ServerController's OnBusterBought and a purchase
 * request is sent. The button then shows a loading state with its collider off. When the event
 * fires, BuyMovesSuccess unsubscribes and closes the dialog; Reset unsubscribes without closing.
 * With too little cash, the buy-extra dialog opens instead.
 */
using UnityEngine;

public class BuyMovesPromptButton : MonoBehaviour
{
	public GameObject dialog;
	public GameObject title;
	public UILabel price;
	public GameObject cashIcon;
	public GameObject loadingIcon;
	private Boosters boosterName = Boosters.extra_moves;
	/// <summary>
	/// Kept so that the same delegate instance can be removed later.
	/// </summary>
	private EventHandler callback;

	public void Init()
	{
		// Restores the idle look after a loading state.
		NGUITools.SetActive(loadingIcon, false);
		NGUITools.SetActive(title, true);
		NGUITools.SetActive(price.gameObject, true);
		price.text = GameController.Instance.boosters[boosterName.ToString()].cashPrice.ToString();
		NGUITools.SetActive(cashIcon, true);
		gameObject.GetComponent<BoxCollider>().enabled = true;
	}

	public void Reset()
	{
		if (callback != null)
		{
			ServerController.Instance.OnBusterBought -= callback;
			callback = null;
		}
	}

	private void OnClick()
	{
		if (DialogsController.Instance.OpenedDialogs > 0)
		{
			return;
		}
		
		if (GameController.Instance.boosters[boosterName.ToString()].cashPrice <= UserController.Instance.Cash)
		{
			// Cash is taken before the server confirms the purchase.
			UserController.Instance.Cash -= GameController.Instance.boosters[boosterName.ToString()].cashPrice;

			callback = new EventHandler(BuyMovesSuccess);
			ServerController.Instance.OnBusterBought += callback;
			ServerController.Instance.BuyBooster(boosterName.ToString());

			NGUITools.SetActive(loadingIcon, true);
			NGUITools.SetActive(title, false);
			NGUITools.SetActive(price.gameObject, false);
			NGUITools.SetActive(cashIcon, false);
			// With the collider off, no second request can be sent while waiting.
			gameObject.GetComponent<BoxCollider>().enabled = false;
		}
		else
		{
			BuyCoinsDialog coinsDialog = DialogsController.Instance.GetBuyExtraDialog();
			DialogsController.Instance.Show(coinsDialog.gameObject, false, true);
		}
			
	}

	public void BuyMovesSuccess()
	{
		if (callback != null)
		{
			ServerController.Instance.OnBusterBought -= callback;
			callback = null;
		}

		DialogsController.Instance.CloseImmediately(dialog);
	}
}
