/*
 * Offered when a level runs out of moves while amulet parts are still missing. "buy" pays the
 * extra_moves booster's cash price through the server and, once it is bought, adds
 * Config.extra_moves moves and lets the player go on; with too little cash the coin store opens.
 * "cancel" gives up: the dialog closes and the level finishes as failed.
 */
using UnityEngine;

public class BuyMovesDialog : DialogsParent
{
	public UILabel price;
	public UILabel moves;
	
	private Boosters boosterName = Boosters.extra_moves;
	private EventHandler callback;
	
	public override void InitDialog()
	{
		base.InitDialog();
		
		price.text = GameController.Instance.boosters[boosterName.ToString()].cashPrice.ToString();
		moves.text = "+" + Config.extra_moves;
	}
	
	public override void DoAction(string actionType = "")
	{
		if(!this.dialogClickAllowed)
		{
			Debug.Log("[Dialog] click NOT allowed");
			return;
		}
		
		if(actionType == "buy")
		{
			this.BuyMoves();
		}
		else if(actionType == "cancel")
		{
			this.dialogClickAllowed = false;
			DialogsController.Instance.Close(this.gameObject, true);
			GameLevelController.Instance.DoLevelFinish();
		}
		else
		{
			Debug.LogWarning("[BuyMovesDialog] [DoAction] actionType NOT allowed. actionType = " + actionType);
		}
	}
	
	private void BuyMoves()
	{
		int cashPrice = GameController.Instance.boosters[boosterName.ToString()].cashPrice;
		
		if(cashPrice <= UserController.Instance.Cash)
		{
			// Cash is taken before the server confirms, as the other purchases do.
			this.dialogClickAllowed = false;
			UserController.Instance.Cash -= cashPrice;
			
			callback = new EventHandler(BuySuccess);
			ServerController.Instance.OnBusterBought += callback;
			ServerController.Instance.BuyBooster(boosterName.ToString());
		}
		else
		{
			BuyCoinsDialog dialog = DialogsController.Instance.GetBuyExtraDialog();
			DialogsController.Instance.Show(dialog.gameObject, true, true);
		}
	}
	
	public void BuySuccess()
	{
		ResetDialog();
		
		GameLevelController.Instance.movesLeft += Config.extra_moves;
		GameLevelController.Instance.movesCounter.SetCounter(GameLevelController.Instance.movesLeft);
		GameLevelController.Instance.touchAllowed = true;
		GameLevelController.Instance.isBuyer = true;
		
		DialogsController.Instance.Close(this.gameObject, true);
	}
	
	protected override void ResetDialog()
	{
		// Unsubscribes a purchase still waiting on the server.
		if(callback != null)
		{
			ServerController.Instance.OnBusterBought -= callback;
			callback = null;
		}
	}
}
