/*
 * Shows the remaining moves and reacts when they run out. Init and SetCounter display the count.
 * If the extra-moves boost flag is set, they add the boost to the shared movesLeft once, clear the
 * flag and animate the gain. MinusMove decrements movesLeft and shows or hides the moves prompt.
 * CheckMovesLeft blocks touches and, once no dialog is open, offers the buy-moves dialog. Start
 * registers the component with GameLevelController so other code can reach it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MovesCounterManager : MonoBehaviour {	
	public UILabel counter;
	public MovesPromptManager movesPrompt;
	public UISprite movesIcon;
	public UISprite movesAddIcon;
	
	float startMoves;
	int finishMoves;
	
	void Start () {
		GameLevelController.Instance.movesCounter = this;
		
		movesIcon.enabled = false;
	}
	
	public void Init() {		
		counter.text = GameLevelController.Instance.movesLeft.ToString();
		
		if (GameController.Instance.addMovesBoost) {
			startMoves = GameLevelController.Instance.movesLeft;
			// For example, 20 moves with a boost of 5 gives startMoves 20 and finishMoves 25.
			// Clearing the flag afterwards keeps the boost from being added twice.
			finishMoves = (int)(startMoves + Config.extra_moves_booster);
			GameLevelController.Instance.movesLeft += Config.extra_moves_booster;
			// The extra 2.5 s adds to the fixed 0.7 s wait, so the boost effect starts 3.2 s after
			// Init.
			StartCoroutine(ShowAdditionalMoves(true, 2.5f));
			GameController.Instance.addMovesBoost = false;
		}
	}
	
	public void SetCounter(int moves) {
		counter.text = moves.ToString();
		
		if (GameController.Instance.addMovesBoost) {
			startMoves = GameLevelController.Instance.movesLeft;
			finishMoves = (int)(startMoves + Config.extra_moves_booster);
			GameLevelController.Instance.movesLeft += Config.extra_moves_booster;
			StartCoroutine(ShowAdditionalMoves(true));
			GameController.Instance.addMovesBoost = false;
		}
	}
	
	/// <summary>
	/// Decrements and shows the count without the prompt logic that MinusMove applies.
	/// </summary>
	public void MinusMoveVisual() {
		GameLevelController.Instance.movesLeft--;
		counter.text = GameLevelController.Instance.movesLeft.ToString();
	}
	
	public void MinusMove() {
		GameLevelController.Instance.movesLeft--;
		counter.text = GameLevelController.Instance.movesLeft.ToString();
		
		// The equality test opens the prompt only when the count reaches exactly 9, not on every
		// move below it.
		if (GameLevelController.Instance.movesLeft == 9) {
			NGUITools.SetActive(movesPrompt.gameObject, true);
			movesPrompt.Init();
		}
		if (GameLevelController.Instance.movesLeft <= 0) {
			NGUITools.SetActive(movesPrompt.gameObject, false);
		}
		
		if (GameLevelController.Instance.movesLeft > 10 && movesPrompt.gameObject.activeInHierarchy) {
			NGUITools.SetActive(movesPrompt.gameObject, false);
		}
	}
	
	public void CheckMovesLeft() {
		if (GameLevelController.Instance.keyPartsCollected < GameLevelController.Instance.keyParts && GameLevelController.Instance.movesLeft <= 0) {
			GameLevelController.Instance.touchAllowed = false;
			StartCoroutine(ShowAddMoves());
		}
	}
	
	IEnumerator ShowAddMoves() {	
		// Polls every 0.2 s until no dialog is open, then checks every condition again, because
		// moves may have been added or the level finished while waiting.
		while (DialogsController.Instance.OpenedDialogs > 0) {
			yield return new WaitForSeconds(0.2f);
		}
		
		if (!DialogsController.Instance.IsDialogOpened("BuyMovesDialog") && GameLevelController.Instance.movesLeft <= 0 && GameController.Instance.levelFinished < 1) {
			BuyMovesDialog dialog = DialogsController.Instance.GetDialog("BuyMovesDialog") as BuyMovesDialog;
			DialogsController.Instance.Show(dialog.gameObject, false, true); 
		}
		yield break;
	}
	
	IEnumerator ShowAdditionalMoves(bool withIcon=false, float addDelay = 0.0f) {	
		yield return new WaitForSeconds(0.7f);
		
		if (addDelay > 0) {
			yield return new WaitForSeconds(addDelay);
		}
		
		Hashtable iTweenSettings = new Hashtable();
		if (withIcon) {
			movesIcon.enabled = true;
			movesIcon.transform.localPosition += new Vector3(GameController.Instance.screenWidth * 0.85f, GameController.Instance.screenHeight * -0.1f, 0.0f);
			iTweenSettings.Add("position", new Vector3(0f, 0f, -1.0f));
			iTweenSettings.Add("islocal", true);
			iTweenSettings.Add("time", 1.3f);
			iTweenSettings.Add("easetype", iTween.EaseType.easeInBack);
			iTween.MoveTo(movesIcon.gameObject, iTweenSettings);
			yield return new WaitForSeconds(1.3f);
			movesIcon.enabled = false;
		}
		
		float effectTime = 0.7f;
		float delta = (finishMoves - startMoves)/effectTime;
		float timeStart = Time.time;
		Vector3 baseSize = transform.localScale;
		
		// The counter shrinks to 20% and is tweened back to its saved scale over 0.7 s. The label
		// then shows movesLeft, which already includes the boost.
		transform.localScale *= 0.2f;
		
		iTweenSettings = new Hashtable();
		iTweenSettings.Add("scale", baseSize);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", effectTime);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutBack);
		iTween.ScaleTo(gameObject, iTweenSettings);
		
		counter.text = GameLevelController.Instance.movesLeft.ToString();
	}
}
