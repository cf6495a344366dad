/*
 * Shows the end-of-level result and then returns to the map. Init reads GameController's
 * levelFinishedStatus to choose a sprite and a localized title, then waits until a screen height
 * is known and, only the first time, scales child positions by dialogsMulty. When the dialog
 * opens, its sprites fade in and a four-second timer calls FinishLevel. FinishLevel drops the
 * dialog from DialogsController's opened list and fades to MapScene. The "exit" action marks the
 * level as failed before doing the same.
 */
using System;
using System.Collections;
using UnityEngine;

public class LevelOverDialog : DialogsParent
{
	public TweenAlpha[] spritesAlphas;

	public UILocalize title;

	public UISprite girl;

	public UISprite girlFail;

	public UISprite girlNoStars;

	public GameObject endLevelButton;

	public BuyMovesPromptButton buyMovesButton;

	private bool inited;

	public override void InitPosition()
	{
		base.StartCoroutine(this.Init());
	}

	private IEnumerator Init()
	{
		// "nomoves" and "fail" show the same girlNoStars sprite and differ only in the title key;
		// any other status leaves the widgets and title as they were.
		if (GameController.Instance.levelFinishedStatus == "nomoves")
		{
			NGUITools.SetActive(this.endLevelButton, false);
			NGUITools.SetActive(this.buyMovesButton.gameObject, false);
			NGUITools.SetActive(this.girlNoStars.gameObject, true);
			NGUITools.SetActive(this.girlFail.gameObject, false);
			NGUITools.SetActive(this.girl.gameObject, false);
			this.title.key = "Dialogs.LevelOver.NotAllAnimals";
			this.title.Localize();
		}
		if (GameController.Instance.levelFinishedStatus == "fail")
		{
			NGUITools.SetActive(this.endLevelButton, false);
			NGUITools.SetActive(this.buyMovesButton.gameObject, false);
			NGUITools.SetActive(this.girlNoStars.gameObject, true);
			NGUITools.SetActive(this.girlFail.gameObject, false);
			NGUITools.SetActive(this.girl.gameObject, false);
			this.title.key = "Dialogs.LevelOver.NoStars";
			this.title.Localize();
		}
		if (GameController.Instance.levelFinishedStatus == "success")
		{
			NGUITools.SetActive(this.endLevelButton, false);
			NGUITools.SetActive(this.buyMovesButton.gameObject, false);
			NGUITools.SetActive(this.girlNoStars.gameObject, false);
			NGUITools.SetActive(this.girlFail.gameObject, false);
			NGUITools.SetActive(this.girl.gameObject, true);
			this.title.key = "Dialogs.LevelOver.Success";
			this.title.Localize();
		}
		// Polls every frame until GameController reports a nonzero screen height, so scaling
		// always waits for it.
		while (GameController.Instance.screenHeight == 0)
		{
			yield return new WaitForEndOfFrame();
		}
		// The flag stops repeat scaling when InitPosition runs again. Scaling twice would compound
		// it: x 40 with multy 1.5 becomes 60, then 90.
		if (!this.inited)
		{
			this.inited = true;
			this.InitPositionsToScreen();
		}
		yield return null;
	}

	private void InitPositionsToScreen()
	{
		float multy = GameController.Instance.dialogsMulty;
		Vector3 zeroPos = new Vector3(0f, 0f, 0f);
		foreach (Transform child in base.gameObject.GetComponentsInChildren<Transform>())
		{
			// Magnitudes are compared, so only children sitting exactly at the local origin are
			// skipped. Example: x 41 with multy 1.5 gives 61.5, which Mathf.Round makes 62, and
			// the widget is then made pixel perfect.
			if (child.transform.localPosition.magnitude != zeroPos.magnitude)
			{
				Vector3 pos = child.transform.localPosition;
				pos.x = Mathf.Round(pos.x * multy);
				pos.y = Mathf.Round(pos.y * multy);
				child.transform.localPosition = pos;
				NGUITools.MakePixelPerfect(child.transform);
			}
			// Any child named "Background" is stretched to the screen's pixel size, whether or not
			// it was moved.
			if (child.gameObject.name == "Background")
			{
				child.transform.localScale = new Vector3((float)Screen.width, (float)Screen.height, 1f);
			}
		}
	}

	public override void DialogOpened()
	{
		for (int i = 0; i < this.spritesAlphas.Length; i++)
		{
			// Alpha is reset to 0 first, so each fade starts from transparent even when the dialog
			// is reopened.
			this.spritesAlphas[i].alpha = 0f;
			TweenAlpha.Begin(this.spritesAlphas[i].gameObject, 0.4f, 1f);
		}
		// The dialog leaves on its own after four seconds, even without any input.
		base.StartCoroutine(this.CloseAfterSeconds(4f));
	}

	private IEnumerator CloseAfterSeconds(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		this.FinishLevel();
		yield break;
	}

	public override void DoAction(string actionType = "")
	{
		// Only "exit" is accepted; anything else is logged as an error and ignored.
		if (!(actionType == "exit"))
		{
			Debug.LogError("[LevelOverDialog] [DoAction] Action not allowed. actionType = [" + actionType + "]");
		}
		else
		{
			this.ExitLevel();
		}
	}

	private void ExitLevel()
	{
		// Overwrites the status with "fail" even if the level was completed.
		GameController.Instance.levelFinishedStatus = "fail";
		this.FinishLevel();
	}

	public void FinishLevel()
	{
		// The dialog is removed from openedDialogs by its GameObject name directly, rather than
		// through DialogsController.Close, before the scene load.
		DialogsController.Instance.openedDialogs.Remove(base.gameObject.name);
		AutoFade.LoadLevel("MapScene", 0.2f, 0.2f, Color.white);
	}

	protected override void ResetDialog()
	{
		// Resetting this dialog only resets the buy-moves button.
		this.buyMovesButton.Reset();
	}
}
