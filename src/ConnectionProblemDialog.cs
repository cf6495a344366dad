/*
 * Tells the player that the game server could not be reached (GameController.InitGame shows it
 * when the game data fails to load). Its button closes it and loads the game data again.
 */
using UnityEngine;

public class ConnectionProblemDialog : DialogsParent {

	public override void DoAction(string actionType = "") {
		if (!dialogClickAllowed) {
			Debug.Log("[Dialog] click NOT allowed");
			return;
		}

		DialogsController.Instance.Close(this.gameObject, true);
		GameController.Instance.InitGame();
	}

}
