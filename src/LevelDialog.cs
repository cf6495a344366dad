/*
 * Drives one reusable level dialog in two modes: a pre-level screen with booster choice, earned
 * stars and a friends leaderboard, and a finish screen with results, animated stars and a retry or
 * share button. The caller sets levelID, mode, status, stars and points on the instance before it
 * is shown, as NextLevel does for levelID. InitDialog then resets the shared GameController flags
 * and builds the mode's layout, DialogOpened animates the leaderboard panel in and starts
 * tutorials, and ResetDialog runs on close to show unlock panels and clear state.
 * PlayButtonClicked routes to StartLevel, which charges for the chosen boosters, spends a life and
 * loads the level scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;



/// <summary>
/// Every branch compares mode ("prelevel" or "finishlevel") and status ("success", "fail",
/// "nomoves", "finished" or empty) as exact strings, so any other value matches no branch and
/// quietly skips that behaviour.
/// </summary>
public class LevelDialog : DialogsParent {
	public UILocalize title;

	/// <summary>
	/// Star sprites: star1 and star3 use the small sprite and star2 the big one; Init code checks
	/// them for null, but ShowStars uses them directly, so they must be assigned whenever a finish
	/// dialog with stars opens.
	/// </summary>
	public UISprite star1;
	public UISprite star2;
	public UISprite star3;
	public UILocalize playNow;

	public GameObject arrowBoxBooster;

	public UIPanel topPlayersPanel;

	/// <summary>
	/// Indexed with the length of baseBoostersHolders in both init methods, so this array must be
	/// at least as long as that one.
	/// </summary>
	public GameObject[] baseBoostersGameObjects;

	public UISprite[] baseBoostersHolders;

	/// <summary>
	/// Leaderboard rows, filled top-down by GetLevelDataAndFriends; one row is always held back for
	/// the player's own entry while friends are listed.
	/// </summary>
	public Player[] playersLines;

	/// <summary>
	/// Each booster's selected state is read by StartLevel to set the GameController boost flags
	/// and subtract its coin price.
	/// </summary>
	public BoosterIconManager addMovesBooster;
	public BoosterIconManager colorBoxBooster;
	public BoosterIconManager starBombBooster;

	public UISprite photoSprite;

	public LevelResultsManager resultsPanel;
	public GameObject boostersTitle;

	public TooltipManager tooltip;

	public PlayLevelButtonManager playButton;

	public UISprite heardAnim;
	public GameObject heardAnimPanel;

	/// <summary>
	/// Enabled by StartLevel once the coin and life checks pass.
	/// </summary>
	public BoxCollider lockCollider;

	public UISprite characters_win;
	public UISprite professor_win;
	public UISprite professor_fail;
	public UISprite prelevel_girl;
	public UISprite prelevel_boy;

	public GameObject fbButton;

	[HideInInspector]
	public LevelIconManager levelIcon;


	[HideInInspector]
	public bool isLevelTutorial;

	/// <summary>
	/// In prelevel mode stars and points are reloaded from the level data by
	/// GetLevelDataAndFriends; in finish mode they are used as already set, and ShowStars zeroes
	/// stars on a failed result.
	/// </summary>
	[HideInInspector]
	public int stars;
	[HideInInspector]
	public int points;
	[HideInInspector]
	public string status;
	[HideInInspector]
	public int levelID;
	[HideInInspector]
	public string mode;
	[HideInInspector]
	public bool playerClickable;

	/// <summary>
	/// Picks the phone layout, in which the leaderboard panel sits below the dialog and slides up,
	/// instead of sliding in from the side.
	/// </summary>
	[HideInInspector]
	public bool isForPhone;

	// Dialog is opened
	public override void  DialogOpened (){
		base.DialogOpened();
		
		// Each call adds points to the session score, so it happens once per open of a finish
		// dialog that earned at least one star.
		if((stars>0)&&(mode=="finishlevel"))
		{
			StartCoroutine(ShowStars());
			GameController.Instance.scores += points;
		}
		
		topPlayersPanel.enabled = true;
		topPlayersPanel.alpha = 1;
		Hashtable args = new Hashtable();
		// The target is scaled by dialogsMulty; with a multiplier of 1.5 the panel slides from (0,
		// 26, 0) to (-403.5, 39, 0) over one second.
		Vector3 panelTarget = new Vector3(-269, 26, 0)*GameController.Instance.dialogsMulty;

		if(!isForPhone)
		{
			topPlayersPanel.transform.localPosition = new Vector3(0, 26, 0);
			args.Add("position", panelTarget);
			args.Add("islocal", true);
			args.Add("time", 1.0f);
			args.Add("easetype", iTween.EaseType.easeInOutCubic);
			iTween.MoveTo(topPlayersPanel.gameObject, args);
		}
		else
		{
			// On phones the panel starts half a screen height below the centre (y = -960 on a
			// 1920-pixel screen) and rises to y = -270 * dialogsMulty at z 5 in 0.7 seconds.
			panelTarget = new Vector3(0, -270*GameController.Instance.dialogsMulty, 5);
			topPlayersPanel.transform.localPosition = new Vector3(0, -Screen.height*0.5f, 0);
			
			args.Add("position", panelTarget);
			args.Add("islocal", true);
			args.Add("time", 0.7f);
			args.Add("easetype", iTween.EaseType.easeInOutCubic);
			iTween.MoveTo(topPlayersPanel.gameObject, args);
		}

		if (mode == "prelevel") {

			// Show helper for boxes booster

			if (levelID == 2) {
				// Only when level 2 is the highest unlocked level, i.e. the first time the player
				// reaches it; the arrow is set 130 scaled units above the play button's parent,
				// and the animator is given the same base position so it moves around that spot.
				if (UserController.Instance.maxLevel == 2) {
					NGUITools.SetActive(arrowBoxBooster, true);
					Vector3 arrowPos = playNow.transform.parent.localPosition;
					arrowPos.y += 130*GameController.Instance.dialogsMulty;
					arrowPos.z = 0;
					arrowBoxBooster.transform.localPosition = arrowPos;
					arrowBoxBooster.gameObject.GetComponent<ArrowPointerAnimator>().objBasePosition = arrowPos;
				}

			}

			// Levels 8, 17 and 26 are the same set InitDialog marks as isLevelTutorial; the
			// tutorial gets a back-reference to this dialog before its coroutine starts.
			if (levelID == 8) {
				DialogsController.Instance.dialogs.prelevelTutorial.levelDialog = this;
				StartCoroutine(DialogsController.Instance.dialogs.prelevelTutorial.StartTutorial8());
			}

			if (levelID == 17) {
				DialogsController.Instance.dialogs.prelevelTutorial.levelDialog = this;
				StartCoroutine(DialogsController.Instance.dialogs.prelevelTutorial.StartTutorial17());
			}

			if(levelID == 26) {
				DialogsController.Instance.dialogs.prelevelTutorial.levelDialog = this;
				StartCoroutine(DialogsController.Instance.dialogs.prelevelTutorial.StartTutorial26());
			}

		}


		if (mode == "finishlevel") {

			// The pass dialog appears only when the finished level advanced progress and some
			// friend's score was passed; map slices load 1.5 seconds later.
			FriendScore passedFriend = GameController.Instance.PassedFriend();
			if (GameController.Instance.levelFinishedAdvansed > 0 && passedFriend != null) {
				GameController.Instance.ShowPassLevelDialog(passedFriend);
			}

			Invoke("AddMapSlices", 1.5f);

		}


		// InitDialog disabled the play button; it is re-enabled half a second after opening so the
		// button cannot be pressed while the panel is still animating in.
		Invoke("EnablePlayButton", 0.5f);
 
	}

	/// <summary>
	/// Called by name through Invoke, so renaming this or AddMapSlices silently stops the call.
	/// </summary>
	void EnablePlayButton() {
		playButton.Enable();
	}

	void AddMapSlices() {
		UDebug.LogWarning(" <<<<<<<<<<< ");
		GameController.Instance.mapBackground.LoadNextSlices();
	}

	/// <summary>
	/// Registers this dialog as GameController.levelDialog until ResetDialog clears it, and resets
	/// the booster cost and flags before any mode-specific setup.
	/// </summary>
	public override void  InitDialog (){
		
		base.InitDialog();
		GameController.Instance.levelDialog = this;
		GameController.Instance.selectedBoostersCost = 0;
		NGUITools.SetActive(tooltip.gameObject, false);
		
		playButton.Disable();
		// Hidden here and shown again only in DialogOpened, which also moves it into place.
		topPlayersPanel.enabled = false;
		topPlayersPanel.alpha = 0;
		
		if (isForPhone) {
			topPlayersPanel.transform.localPosition = new Vector3(0, -270*GameController.Instance.dialogsMulty, 5);
		}else{
			topPlayersPanel.transform.localPosition = new Vector3(-170*GameController.Instance.dialogsMulty, 0, 5);
		}
			
		
		GameController.Instance.addMovesBoost = false;
		GameController.Instance.colorBoxBoost = false;
		GameController.Instance.starBombBoost = false;

		// All stars start as empty back sprites; InitPrelevel or ShowStars then fills the earned
		// ones.
		if(star1 != null) {
			star1.spriteName = "star_small_back";
			star1.MakePixelPerfect ();
		}
		
		if(star2 != null) {
			star2.spriteName = "star_big_back";
			star2.MakePixelPerfect ();
		}
		
		if(star3 != null) {
			star3.spriteName = "star_small_back";
			star3.MakePixelPerfect ();
		}

		if(photoSprite != null) {
			photoSprite.spriteName = "level_photo_start";
		}

		if (mode == "prelevel") {
			// Only assigned in prelevel mode; in finish mode it keeps its previous value, which
			// StartLevel reads to decide whether boosters cost coins.
			isLevelTutorial = levelID == 8 || levelID == 17 || levelID == 26;
		}


		// Unity runs a coroutine synchronously up to its first yield, and this one first yields
		// only after filling the leaderboard, so the prelevel stars, points and status it loads
		// are already set when InitPrelevel and ShowPhoto run below.
		StartCoroutine(GetLevelDataAndFriends());
		
		if (mode == "prelevel") {
			GameController.Instance.startingLevel = true;
			InitPrelevel();
		}
		
		if (mode == "finishlevel") {
			GameController.Instance.selectedBoostersCost = 0;
			// The coins counter is reset to the real balance, dropping any booster costs that
			// selection had taken off it, and the saved-level marker is cleared.
			GameController.Instance.coinsButton.Counter = UserController.Instance.Coins;											
			PlayerPrefs.SetInt("levelSaved", 0);
			PlayerPrefs.Save();
		
			GameController.Instance.startingLevel = false;
			InitFinishlevel();
		}
		
		// In prelevel mode status can be "finished", which matches neither ShowPhoto branch, so
		// the photo keeps the start sprite set above.
		if (!string.IsNullOrEmpty(status)) {
			ShowPhoto();
		}
		
		playerClickable = true;
		UDebug.Log("this.levelID = " + levelID + " ||||||| UserController.Instance.maxLevel = " + UserController.Instance.maxLevel);
	}




	/// <summary>
	/// Runs when the dialog closes. Each booster unlock pairs a level with maxLevel one higher, so
	/// it fires only on the win that first reached the next level; finishing level 7 with maxLevel
	/// 8 shows the colorbox unlock.
	/// </summary>
	protected override void ResetDialog() {

		// If finish level dialog is closed...
		
		GameController.Instance.selectedBoostersCost = 0;
		GameController.Instance.coinsButton.Counter = UserController.Instance.Coins;		

		// Unlock booster
		
		if (mode == "finishlevel") {

			if(status == "success") {
				if (levelID == 7) {
					if (UserController.Instance.maxLevel == 8) {
						GameController.Instance.ShowUnlockPanel("booster", "colorbox");
					}
				}


				if (levelID == 9) {
					if (UserController.Instance.maxLevel == 10) {
						GameController.Instance.ShowUnlockPanel("booster", "steal");
					}
				}

				if (levelID == 12) {
					if (UserController.Instance.maxLevel == 13) {
						GameController.Instance.ShowUnlockPanel("booster", "unlock");
					}
				}

				if (levelID == 16) {
					if (UserController.Instance.maxLevel == 17) {
						GameController.Instance.ShowUnlockPanel("booster", "addmoves");
					}
				}

				if (levelID == 18) {
					if (UserController.Instance.maxLevel == 19) {
						GameController.Instance.ShowUnlockPanel("booster", "radiusbomb");
					}
				}

				if (levelID == 22) {
					if (UserController.Instance.maxLevel == 23) {
						GameController.Instance.ShowUnlockPanel("booster", "breakice");
					}
				}

				if (levelID == 25) {
					if (UserController.Instance.maxLevel == 26) {
						GameController.Instance.ShowUnlockPanel("booster", "starbomb");
					}
				}

				if (levelID == 28) {
					if (UserController.Instance.maxLevel == 29) {
						GameController.Instance.ShowUnlockPanel("booster", "swap");
					}
				}

				// Unlock location

				if ( ((UserController.Instance.maxLevel - 1) % 10) == 0) {
					if (levelID == (UserController.Instance.maxLevel - 1)) {
						int campID = (Mathf.RoundToInt(Mathf.Ceil( ( UserController.Instance.maxLevel - 1) / 10f)));
						GameController.Instance.ShowUnlockPanel("camp", campID.ToString());
					}
				}
			}



		}
		
		// Tutorial for level 2
		
		if (levelID == 1) {
			if (UserController.Instance.maxLevel == 2) {
				if (mode == "finishlevel") {
					if (status == "success") {
						GameController.Instance.ShowTutorLevel2();
					}
				}
			}
		}
		

			
		// Booster selection, helper arrow, leaderboard rows, tooltip and result sprites are reset
		// so the reused dialog starts clean on its next open.
		addMovesBooster.Reset();
		starBombBooster.Reset();
		colorBoxBooster.Reset();
		
		NGUITools.SetActive(arrowBoxBooster, false);
		
		for (int i = 0; i < playersLines.Length; i++) {
			playersLines[i].ResetLine();
		}
		
		tooltip.Hide();

		characters_win.enabled = false;
		professor_win.enabled = false;
		professor_fail.enabled = false;

		// Clearing status stops ShowPhoto from reusing the old result, and clearing levelDialog
		// drops the registration made in InitDialog.
		status = string.Empty;
	
		GameController.Instance.levelFinishedStatus = string.Empty;
		GameController.Instance.levelDialog = null;
		topPlayersPanel.enabled = false;
		topPlayersPanel.alpha = 0;
	}



		
	/// <summary>
	/// In finish mode a "success" closes the dialog and either reports the completion to Facebook
	/// or offers the login dialog, while "fail" and "nomoves" reopen the same level through
	/// NextLevel; any other status does nothing.
	/// </summary>
	public void  PlayButtonClicked (){
		
		UDebug.Log("this.status = " + status);
		if (mode == "prelevel") {
			StartLevel();
			if (levelID == 2) {
				NGUITools.SetActive(arrowBoxBooster, false);
			}
		}
		
		if (mode == "finishlevel"){
			GameController.Instance.startingLevel = false;
			if (status == "success"){
				DialogsController.Instance.Close(gameObject, true);
				if (UserController.Instance.isFB) {
					FacebookController.Instance.DoCompleteLevelCall(levelID, points, stars);
				} else {
					FBloginDialog fbloginDialog = DialogsController.Instance.GetDialog("FBloginDialog") as FBloginDialog;
					DialogsController.Instance.Show(fbloginDialog.gameObject, false, true);
				
				}
			}
			if (status == "fail" || status == "nomoves"){
				NextLevel(levelID);
			}
		}
		
	}

	public void StartLevel (){
		ServerController.Instance.mapBackgroundDownloadInProcess = false;
		// Both checks return before any state is changed, so after buying coins or lives the
		// player can press play again.
		if (GameController.Instance.coinsButton.Counter < 0) {	// Check, may be not enough bank money
			NeedCoinsDialog needCoinsDialog = DialogsController.Instance.GetDialog("NeedCoinsDialog") as NeedCoinsDialog; 
			DialogsController.Instance.Show(needCoinsDialog.gameObject, true, true);
			return;
		}

		if (UserController.Instance.lives < 1)
		{	// Check, maybe we have not enough lives.
			BuyLivesDialog buyLivesDialog = DialogsController.Instance.GetBuyExtraLivesDialog(); 
			DialogsController.Instance.Show(buyLivesDialog.gameObject, true, true);
			return;
		}
		
		lockCollider.enabled = true;
		
		playButton.Disable();
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_start_game);
		
		GameController.Instance.levelFinished = 0;
		GameController.Instance.levelFinishedCoins = 0;	// +/- coins for choosing boosters
		GameController.Instance.addMovesBoost = false;
		GameController.Instance.colorBoxBoost = false;
		GameController.Instance.starBombBoost = false;
		
		// Each selected booster sets its flag and, outside tutorial levels, subtracts its price
		// from levelFinishedCoins; picking addmoves at 30 and starbomb at 50 leaves -80 to charge.
		if (addMovesBooster.selected) {
			GameController.Instance.addMovesBoost = true;
			if(!isLevelTutorial) {
				GameController.Instance.levelFinishedCoins -= GameController.Instance.boosters["addmoves"].coinsPrice;
			}
		}
		
		if (starBombBooster.selected) {
			GameController.Instance.starBombBoost = true;
			if(!isLevelTutorial) {
				GameController.Instance.levelFinishedCoins -= GameController.Instance.boosters["starbomb"].coinsPrice;
			}
		}
		
		if (colorBoxBooster.selected)
		{
			GameController.Instance.colorBoxBoost = true;
			if(!isLevelTutorial) {
				GameController.Instance.levelFinishedCoins -= GameController.Instance.boosters["colorbox"].coinsPrice;
			}
		}
		

		
		GameController.Instance.startLevel =  levelID;
		
		UserController.Instance.currentLevel = levelID;
		

		// With limited lives one life is used now and the coins and server life removal follow
		// after a delay; with unlimited lives the coins are charged at once.
		if(!GameController.Instance.lives.isUnlim)
		{
			GameController.Instance.lives.UseOne();
			StartCoroutine(LoadAfterDelay());
		}
		else
		{
			ServerController.Instance.AddCoins(GameController.Instance.levelFinishedCoins);
			
			// levelFinishedCoins must be zeroed before LoadNoDelay, which adds it to Coins again.
			UserController.Instance.Coins += GameController.Instance.levelFinishedCoins;
			GameController.Instance.levelFinishedCoins = 0;
			LoadNoDelay();
		}
	}

	public void ReselectBoosters() {

	}
	private void LoadNoDelay()
	{
		GameController.Instance.currentMusic.Stop();
		
		UserController.Instance.Coins += GameController.Instance.levelFinishedCoins;

		DialogsController.Instance.Close(gameObject, true);
		GameController.Instance.LoadLevel("LevelScene",1);
	}
	
	/// <summary>
	/// Music stops at once; the coin charge, server life removal and scene load follow half a
	/// second later.
	/// </summary>
	private IEnumerator  LoadAfterDelay (){
		
		GameController.Instance.currentMusic.Stop();
		yield return new WaitForSeconds(0.5f);

		ServerController.Instance.AddCoins(GameController.Instance.levelFinishedCoins);

		UserController.Instance.Coins += GameController.Instance.levelFinishedCoins;
		GameController.Instance.levelFinishedCoins = 0;

		ServerController.Instance.RemoveLive();	// Less one live

		DialogsController.Instance.Close(gameObject, true);		
		GameController.Instance.LoadLevel("LevelScene",1);
	}


	/// <summary>
	/// Closes this dialog at once and opens a level dialog for level num with that level's map
	/// icon; a retry passes the current levelID.
	/// </summary>
	public void NextLevel(int num) {
		UDebug.Log("num = " + num);
		int locationID = GameController.Instance.levels[num].locationId;
		
		DialogsController.Instance.CloseImmediately(gameObject);

		LevelDialog levelDialog = DialogsController.Instance.GetLevelDialog();
		levelDialog.levelID = num;
		levelDialog.levelIcon = GameController.Instance.GetLevelIcon(num);
		DialogsController.Instance.Show (levelDialog.gameObject, false, true);
	}

	/// <summary>
	/// Switches the dialog to the booster-choice layout: results hidden, booster title, holders and
	/// the three boosters shown and initialised.
	/// </summary>
	private void  InitPrelevel (){
		if (resultsPanel.gameObject.activeInHierarchy) {
			NGUITools.SetActive(resultsPanel.gameObject, false);
		} 
		
		if (!boostersTitle.activeInHierarchy)
		{
			NGUITools.SetActive(boostersTitle, true);
		}
		
		
		for (int i = 0; i < baseBoostersHolders.Length; i++) {
			if(baseBoostersGameObjects[i] != null) {
				NGUITools.SetActive(baseBoostersGameObjects[i], true);
			}
		}
		
		if (!addMovesBooster.gameObject.activeInHierarchy) {
			NGUITools.SetActive(addMovesBooster.gameObject, true);
		}
		
		if (!colorBoxBooster.gameObject.activeInHierarchy) {
			NGUITools.SetActive(colorBoxBooster.gameObject, true);
		}
		
		if (!starBombBooster.gameObject.activeInHierarchy) {
			NGUITools.SetActive(starBombBooster.gameObject, true);
		}
		
		addMovesBooster.Init();
		colorBoxBooster.Init();
		starBombBooster.Init();
		
		// The title takes the level number as its only format value.
		title.values = new string[1] {levelID.ToString()};
		title.Localize();

		playNow.key = "button_play";
		playNow.Localize();
		
		// Earned stars fill in order: with stars = 2, star1 and star2 become full while star3
		// stays the back sprite.
		if ((stars > 0)  && (star1 != null)) {
			star1.spriteName = "star_small";
			star1.MakePixelPerfect ();
		}
		
		if ((stars > 1)  && (star2 != null)) {
			star2.spriteName = "star_big";
			star2.MakePixelPerfect ();
		}
		
		if ((stars > 2)  && (star3 != null)) {
			star3.spriteName = "star_small";
			star3.MakePixelPerfect ();
		}


		prelevel_girl.enabled = true;
		prelevel_boy.enabled = true;
	}
	
	/// <summary>
	/// Switches to the results layout: booster UI hidden, results panel shown and initialised with
	/// this dialog, and the play button relabelled by status.
	/// </summary>
	private void  InitFinishlevel (){
		for (int i = 0; i < baseBoostersHolders.Length; i++) {
			if (baseBoostersGameObjects[i].activeInHierarchy) {
				NGUITools.SetActive(baseBoostersGameObjects[i], false);
			} 
		}
		
		if (addMovesBooster.gameObject.activeInHierarchy) {
			NGUITools.SetActive(addMovesBooster.gameObject, false);
		}
		
		if (starBombBooster.gameObject.activeInHierarchy) {
			NGUITools.SetActive(starBombBooster.gameObject, false);
		}
		
		if (colorBoxBooster.gameObject.activeInHierarchy) {
			NGUITools.SetActive(colorBoxBooster.gameObject, false);
		}
		
		addMovesBooster.Hide();
		starBombBooster.Hide();
		colorBoxBooster.Hide();
		
		
		if (!resultsPanel.gameObject.activeInHierarchy) {
			NGUITools.SetActive(resultsPanel.gameObject, true);
		}
		
		if (boostersTitle.activeInHierarchy) {
			NGUITools.SetActive(boostersTitle, false);
		}
		
		title.values = new string[1] {levelID.ToString()};
		title.Localize();
		
		resultsPanel.Init(this);

		if(status == "fail" || status == "nomoves") {
			playNow.key = "ex_level_panel_tra_button";
		}
		
		if(status == "success") {
			playNow.key = "level_panel_con_share_button";
		}
		playNow.Localize();

		// Gifts are requested only when a Facebook id is stored.
		if (!string.IsNullOrEmpty(UserController.Instance.fbID)) {
			FacebookController.Instance.GetActualGifts();
		}

		GameController.Instance.levelFinished = 0;
	}



	/// <summary>
	/// Resets all three stars, waits 0.1 seconds, then reveals each earned star in turn with a
	/// punch scale of a third of its size lasting 0.6 seconds and a 0.7-second pause; the final
	/// MakePixelPerfect restores the size after the punch. Three stars take about 2.2 seconds.
	/// </summary>
	private IEnumerator ShowStars() {
		star1.spriteName = "star_small_back";
		star2.spriteName = "star_big_back";
		star3.spriteName = "star_small_back";
		yield return new WaitForSeconds(0.1f);
		// A failed result shows no stars, and the zeroed count stays in the stars field.
		if (status == "fail" || status == "nomoves") {
			stars = 0;
		}
		
		if(stars > 0) {
			star1.spriteName = "star_small";
			star1.MakePixelPerfect ();
			Hashtable iTweenSettings = new Hashtable();
			iTweenSettings.Add("amount", star1.gameObject.transform.localScale/1.3f);
			iTweenSettings.Add("time", 0.6f);
			iTween.PunchScale(star1.gameObject, iTweenSettings);
			yield return new WaitForSeconds(0.7f);		
			star1.MakePixelPerfect ();
		}
		
		if(stars > 1) {
			star2.spriteName = "star_big";
			star2.MakePixelPerfect ();
			Hashtable iTweenSettings = new Hashtable();
			iTweenSettings.Add("amount", star2.gameObject.transform.localScale/1.3f);
			iTweenSettings.Add("time", 0.6f);
			iTween.PunchScale(star2.gameObject, iTweenSettings);
			yield return new WaitForSeconds(0.7f);		
			star2.MakePixelPerfect ();			
		}
		
		if(stars > 2) {
			star3.spriteName = "star_small";
			star3.MakePixelPerfect ();
			Hashtable iTweenSettings = new Hashtable();
			iTweenSettings.Add("amount", star3.gameObject.transform.localScale/1.3f);
			iTweenSettings.Add("time", 0.6f);
			iTween.PunchScale(star3.gameObject, iTweenSettings);
			yield return new WaitForSeconds(0.7f);		
			star3.MakePixelPerfect ();
		}
	}
	
	/// <summary>
	/// Success shows the win photo and fail or nomoves the fail photo; any other status leaves the
	/// current sprite.
	/// </summary>
	private void  ShowPhoto (){
		if (photoSprite != null) {
		
			if(status == "success") {
				photoSprite.spriteName = "level_photo_win";
			}
			
			if(status == "fail" || status == "nomoves") {
				photoSprite.spriteName = "level_photo_fail";		
			}
		}else{
			UDebug.LogWarning("PhotoSprite is not inited");
		}
	}
	
	private IEnumerator GetLevelDataAndFriends (){
		// Both early exits leave every leaderboard row as it was, without filling or hiding any.
		if(GameController.Instance.levels == null){
			Debug.LogWarning("[LevelDialog] [GetLevelData] ERROR! GameController.Instance.levels is NULL!!!");
			yield break;
		}
		if(!GameController.Instance.levels.ContainsKey(levelID)){
			Debug.LogWarning("No data for level [" + levelID + "]");
			yield break;
		}

		// A level with at least one star counts as "finished" for the pre-level screen.
		if (mode == "prelevel") {
			if(GameController.Instance.levels.ContainsKey(levelID))
			{
				stars = GameController.Instance.levels[levelID].userStars;
				points = GameController.Instance.levels[levelID].userTopScore;
				if(stars>0){
					status = "finished";
				}else{
					status = string.Empty;
				}
			}
		}
		
		List<FriendPoints> friendsList = new List<FriendPoints>();
		// Ids of friends already placed, so invite rows never repeat someone on the board.
		List<string> idsInFriendsList = new List<string>();
		
		List<Friend> friendsForList = new List<Friend>();
		if(GameController.Instance.levels.ContainsKey(levelID)){
			if ( (GameController.Instance.levels[levelID].friendsOnLevel != null) && (GameController.Instance.levels[levelID].friendsOnLevel.Count > 0) ) {
				// Yields at most six friends, highest score first.
				friendsForList = SortFriendsByScore(GameController.Instance.levels[levelID].friendsOnLevel, levelID);
			}
		}
		int minScore = Mathf.RoundToInt(GameController.Instance.levels[levelID].maxScore/100f*GameController.Instance.levels[levelID].stars[0]);

		minScore = 0;
		UDebug.LogWarning("friendsForList = " + friendsForList.Count + " || UserController.Instance.isFB = " + UserController.Instance.isFB);
		// Only Facebook users get friend rows; each is ranked by list position, and collecting
		// stops at playersLines.Length - 1 entries so one row remains for the player. With five
		// rows at most four friends are taken.
		if (friendsForList.Count > 0 && UserController.Instance.isFB)
		{
			int counter = 0;
			foreach (Friend levelFriend in friendsForList)
			{
				if (levelFriend.score.ContainsKey(levelID) && !idsInFriendsList.Contains(levelFriend.fid) && levelFriend.score[levelID] >= minScore)
				{
					friendsList.Add (new FriendPoints(levelFriend, friendsList.Count+1, levelFriend.score[levelID], false));
					idsInFriendsList.Add (levelFriend.fid);
					counter++;
					if (counter >= playersLines.Length - 1 && friendsList.Count > 0) {
						break;
					}
				}
			}
		}
		
		
		
		bool meShowed = false;
		
		if(GameController.Instance.levels[levelID].userTopScore < minScore){
			GameController.Instance.levels[levelID].userTopScore = 0;
		}
		int inited = 0;
		if (friendsList.Count > 0)
		{
			int playersCounter = 0;
			int friendsListCounter = 0;
			
			// Merges the player into the sorted friends: the player's row goes before the first
			// friend with a strictly lower score. With five rows, friends at 900, 700 and 400 and
			// a top score of 800, rows become 900, player, 700, 400, and the fifth row is left for
			// the fill loop below.
			do
			{
				 // A friend entry with the player's own id becomes the player's row if it isn't
				 // shown yet, or is skipped if it is.
				 if (!meShowed && GameController.Instance.levels[levelID].userTopScore > friendsList[friendsListCounter].friend.score[levelID] && friendsListCounter <playersLines.Length)
				{				
						meShowed = true;
						Friend fr = new Friend(UserController.Instance.fbID, UserController.Instance.fbNAME);
						if(GameController.Instance.friends != null) {
							if(GameController.Instance.friends.ContainsKey(UserController.Instance.fbID)) {
								fr = GameController.Instance.friends[UserController.Instance.fbID];
							}
						}
						fr.me = true;
						FriendPoints fp = new FriendPoints(fr, inited + 1, GameController.Instance.levels[levelID].userTopScore, true);
						playersLines[playersCounter].friend = fp;
						playersLines[playersCounter].inviteIt = false;
						playersLines[playersCounter].Init();
						inited++;
						playersCounter++;
				}
				if(playersCounter<playersLines.Length-1){
					if (friendsList[friendsListCounter].friend.fid == UserController.Instance.fbID)
					{
						if (!meShowed)
						{
							meShowed = true;
							Friend fr = new Friend(UserController.Instance.fbID, UserController.Instance.fbNAME);
							if(GameController.Instance.friends != null) {
								if(GameController.Instance.friends.ContainsKey(UserController.Instance.fbID)) {
									fr = GameController.Instance.friends[UserController.Instance.fbID];
								}
							}
							fr.me = true;
							FriendPoints fp = new FriendPoints(fr, inited + 1, GameController.Instance.levels[levelID].userTopScore, true);
							playersLines[playersCounter].friend = fp;
							playersLines[playersCounter].inviteIt = false;
							playersLines[playersCounter].Init();
							inited++;
							playersCounter++;
						} else {
							friendsListCounter++;
						}
					} else {
						playersLines[playersCounter].friend = friendsList[friendsListCounter];
						playersLines[playersCounter].friend.number = inited + 1;
						playersLines[playersCounter].inviteIt = false;
						playersLines[playersCounter].Init();
						inited++;
						playersCounter++;
						friendsListCounter++;
					}
				} else {
					Debug.LogError("[LevelDialog] [GetLevelData] 'i' is greater then this.playersLines.Length. playersLines.Length = " + playersLines.Length);
				}
				
				// Stops once every line but one is filled and the player has a line; else the block
				// below gives the player the last line. Each pass through the loop fills at most
				// two lines, so the check runs after each fill.
				if (inited >= playersLines.Length - 1 && meShowed)
				{
					break;
				}
				
				// When all friends ranked above the player filled every row but one, the player
				// takes the last row.
				if (inited == playersLines.Length - 1 && !meShowed)
				{
					meShowed = true;
					Friend fr = new Friend(UserController.Instance.fbID, UserController.Instance.fbNAME);
					if(GameController.Instance.friends != null) {
						if(GameController.Instance.friends.ContainsKey(UserController.Instance.fbID)) {
							fr = GameController.Instance.friends[UserController.Instance.fbID];
						}
					}
					fr.me = true;
					FriendPoints fp = new FriendPoints(fr, inited + 1, GameController.Instance.levels[levelID].userTopScore, true);
					playersLines[playersCounter].friend = fp;
					playersLines[playersCounter].inviteIt = false;
					playersLines[playersCounter].Init();
					inited++;
				}
				if (inited >= playersLines.Length - 1)
				{
					break;
				}
			} while (playersCounter < playersLines.Length - 1 && friendsListCounter < friendsList.Count);
		}
		
		// Leftover rows get the player first if still missing, then invite rows for friends not
		// yet listed; when no such friend exists or the user isn't on Facebook the row is hidden.
		if (inited < playersLines.Length)
		{
			
			for (int i = inited; i < playersLines.Length; i++)
			{
				if (!meShowed && inited != playersLines.Length - 1)
				{
					meShowed = true;
					Friend fr = new Friend(UserController.Instance.fbID, UserController.Instance.fbNAME);
					if(!string.IsNullOrEmpty(UserController.Instance.fbID)) {
						if(GameController.Instance.friends != null) {
							if(GameController.Instance.friends.ContainsKey(UserController.Instance.fbID)) {
								fr = GameController.Instance.friends[UserController.Instance.fbID];
							}
						}
					}
					fr.me = true;
					FriendPoints fp = new FriendPoints(fr, inited + 1, GameController.Instance.levels[levelID].userTopScore, true);
					playersLines[i].friend = fp;
					playersLines[i].inviteIt = false;
					playersLines[i].Init();
					inited++;
				}
				else
				{
					Friend friendForInvite = Friend.GetFriendForInvite(idsInFriendsList);
					if (friendForInvite != null && UserController.Instance.isFB)
					{
						playersLines[i].friend = new FriendPoints(friendForInvite, inited+1, 0, false);
						playersLines[i].inviteIt = true;
						playersLines[i].Init();
						inited++;
					}
					else
					{
						NGUITools.SetActive(playersLines[i].gameObject, false);
					}
					if(playersLines[i].friend != null) {
						if(playersLines[i].friend.friend != null) {
							idsInFriendsList.Add (playersLines[i].friend.friend.fid);
						}
					}
					
				}
			}
		}

		// Without Facebook only the first row, the player's, stays visible; with Facebook the
		// connect button is hidden.
		yield return new WaitForEndOfFrame();
		if (!UserController.Instance.isFB)
		{
			for (int i = 1; i < playersLines.Length; i++)
			{
				NGUITools.SetActive(playersLines[i].gameObject, false);
			}
		} else {
			NGUITools.SetActive(fbButton, false);
		}

		yield return null;
		
	}
	
	/// <summary>
	/// Scrolls the map so the level icon is centred horizontally. With screenWidth 1024, icon x
	/// 1500 and background x -600, delta = 1412 and moveDelta = 900, moved left at 900 units per
	/// second for one second, so the distance covered varies slightly with frame timing. Runs only
	/// for positive icon x and levels below 105.
	/// </summary>
	IEnumerator RepositionBackground() {

		Vector3 background = GameController.Instance.mapBackground.transform.localPosition;


		// Looked up from the level id when the caller didn't supply an icon.
		if (levelIcon == null) {
			levelIcon = GameController.Instance.GetLevelIcon(levelID);
		}

		Vector3 icon = levelIcon.transform.localPosition;
		
		float delta = icon.x + GameController.Instance.screenWidth/2 - Mathf.Abs(background.x);
		UIScrollView draggPanel = GameController.Instance.mapBackground.gameObject.GetComponent<UIScrollView>();
		if (delta != GameController.Instance.screenWidth/2 && icon.x > 0 && levelID < 105) {
			
			float moveDelta = delta - GameController.Instance.screenWidth/2;

			
			float startTime = Time.time;
			do
			{
				draggPanel.MoveRelative(new Vector3(-moveDelta*Time.deltaTime, 0, 0));
				yield return new WaitForEndOfFrame();
			} while (startTime + 1f > Time.time);
			
		}

		yield break;

	}

	/// <summary>
	/// Moves the heart from the top centre of the screen onto the play button, just in front of it,
	/// over one second, then HeardMoveFinished enlarges it by half in 0.15 seconds and
	/// HeardScaleFinished hides it. iTween calls these by name, so they must keep their names.
	/// </summary>
	void AnimateUseLive() {
		// Scale is reset because the previous run left the panel enlarged by half.
		heardAnimPanel.transform.localScale = Vector3.one;
		heardAnim.enabled = true;
		heardAnimPanel.transform.localPosition = new Vector3(0, GameController.Instance.screenHeight/2, 0-2);
		
		heardAnim.MakePixelPerfect();

		Hashtable iTweenSettings  = new Hashtable();
		iTweenSettings.Add("position", playButton.transform.localPosition-new Vector3(0, 0, 2));
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 1f);
		iTweenSettings.Add("oncompletetarget", gameObject);
		iTweenSettings.Add("oncomplete", "HeardMoveFinished");
		iTween.MoveTo(heardAnimPanel.gameObject, iTweenSettings);
	}
	
		void HeardMoveFinished() {
		Hashtable iTweenSettings  = new Hashtable();
		iTweenSettings.Add("scale", heardAnimPanel.transform.localScale*1.5f);
		iTweenSettings.Add("time", 0.15f);
		iTweenSettings.Add("oncompletetarget", gameObject);
		iTweenSettings.Add("oncomplete", "HeardScaleFinished");
		iTween.ScaleTo(heardAnimPanel.gameObject, iTweenSettings);
	}
	
		void HeardScaleFinished() {
		heardAnim.enabled = false;
	}



	/// <summary>
	/// Repeatedly takes the highest level score left in a copy, so the input list is never changed;
	/// ties keep the earlier friend because the comparison is strict. Friends with no score for the
	/// level are never chosen, and the loop stops after six friends, when nothing is left, or when
	/// no candidate remains.
	/// </summary>
	List<Friend> SortFriendsByScore(List<Friend> originalList, int level) {

		List<Friend> sortedList = new List<Friend>();
		List<Friend> tempList = new List<Friend>(originalList);

		while(true) {
			int maxId = -1;
			int maxValue = -999999;

			for (int i = 0; i < tempList.Count; i++) {
				if(tempList[i].score.ContainsKey(level)) {
					if((tempList[i].score[level] > maxValue) && (!sortedList.Contains(tempList[i]))) {
						maxValue = tempList[i].score[level];
						maxId = i;
					}
				}
			}

			if(maxId > -1) {
				sortedList.Add(tempList[maxId]);
				tempList.RemoveAt(maxId);
			}

			if((maxId < 0) || (sortedList.Count == 6) || (tempList.Count == 0)) {
				break;
			}

		}

		return sortedList;

	}


}
