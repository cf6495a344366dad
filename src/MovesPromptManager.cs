/*
 * Prompt for buying extra moves during a level. Start fills the price from the booster's coin
 * price, fits the prompt to the screen once, and shakes it; a click opens the buy-booster dialog
 * for the extra-moves booster. Init restores the idle look: price and cash icon shown, loading
 * icon hidden, collider enabled.
 */
using System.Collections;
using UnityEngine;

public class MovesPromptManager : MonoBehaviour
{
	public UILabel count;

	public UILabel price;

	public GameObject cashIcon;

	public GameObject loadingIcon;

	private bool sizeInited;

	private EventHandler callback;

	private Boosters boosterName = Boosters.extra_moves_ingame;

	public void Init()
	{
		NGUITools.SetActive(loadingIcon, false);
		NGUITools.SetActive(price.gameObject, true);
		NGUITools.SetActive(cashIcon, true);
		base.gameObject.GetComponent<BoxCollider>().enabled = true;
	}

	private void Start()
	{
		price.text = GameController.Instance.boosters[boosterName.ToString()].coinsPrice.ToString();
		if (!sizeInited)
		{
			sizeInited = true;
			DialogsController.Instance.InitDialogToScreen(base.gameObject);
		}
		Shake();
	}

	private void Shake()
	{
		Hashtable hashtable = new Hashtable();
		// Shake strength is 20% of the current scale, so a larger prompt shakes further.
		hashtable.Add("amount", base.transform.localScale * 0.2f);
		hashtable.Add("islocal", true);
		hashtable.Add("time", 0.5f);
		iTween.ShakeScale(base.gameObject, hashtable);
	}

	private void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		BuyBoosterDialog buyBoosterDialog = DialogsController.Instance.GetDialog("BuyBoosterDialog") as BuyBoosterDialog;
		buyBoosterDialog.boosterName = boosterName;
		buyBoosterDialog.boosterIconManager = null;
		DialogsController.Instance.Show(buyBoosterDialog.gameObject, false, true);
	}
}
