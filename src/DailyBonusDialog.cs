/*
 * Shown on the map when the server grants the daily bonus. It shows the days played in a row with
 * their bonus, and the friends who play the game with the bonus each of them brings
 * (Config.dailyBonus_friendBonus). "take" adds both bonuses to the player's coins through the
 * server and closes the dialog.
 */
using UnityEngine;

public class DailyBonusDialog : DialogsParent
{
	public UILabel days;
	public UILabel consecutiveBonus;
	public UILabel friendsBonus;
	public FriendAvatarManager[] friendAvatars;
	
	public override void InitDialog()
	{
		base.InitDialog();
		
		DailyBonus bonus = GameController.Instance.dailyBonus;
		days.text = bonus.consecutive.ToString();
		consecutiveBonus.text = bonus.cs_bonus.ToString();
		friendsBonus.text = bonus.fr_bonus.ToString();
		
		// One avatar for each friend who plays, as many as there are places for.
		int shown = 0;
		if(GameController.Instance.friends != null)
		{
			foreach(Friend friend in GameController.Instance.friends.Values)
			{
				if(shown < friendAvatars.Length && friend.installed && !friend.me)
				{
					NGUITools.SetActive(friendAvatars[shown].gameObject, true);
					friendAvatars[shown].friendData = friend;
					friendAvatars[shown].Init();
					shown++;
				}
			}
		}
		
		for(int i = shown; i < friendAvatars.Length; i++)
		{
			NGUITools.SetActive(friendAvatars[i].gameObject, false);
		}
	}
	
	public override void DoAction(string actionType = "")
	{
		if(!this.dialogClickAllowed)
		{
			Debug.Log("[Dialog] click NOT allowed");
			return;
		}
		
		if(actionType == "take")
		{
			// Cleared first so a second tap cannot add the bonus twice.
			this.dialogClickAllowed = false;
			
			int coins = GameController.Instance.dailyBonus.cs_bonus + GameController.Instance.dailyBonus.fr_bonus;
			UserController.Instance.Coins += coins;
			ServerController.Instance.AddCoins(coins);
			
			DialogsController.Instance.Close(this.gameObject, true);
		}
		else
		{
			Debug.LogWarning("[DailyBonusDialog] [DoAction] actionType NOT allowed. actionType = " + actionType);
		}
	}
}
