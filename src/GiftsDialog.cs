using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using BRIDAVEX.Client.Server.Common;
using BRIDAVEX.Client.Server.Common.Friends.GiftSystem;
using BRIDAVEX.DataModel.Common;
using BRIDAVEX.Client.Social;
using BRIDAVEX.Client.Social.Common;
using BRIDAVEX.DataModel.Common.Friends;

/// <summary>
/// Gifts window with two tabs: tabMode 1 fills fixed booster slots for sending, and tabMode 2
/// builds a scrollable list of received gifts.
/// </summary>
public class GiftsDialog : DialogsParent {
	
	public UILocalize title;
	
	public TabManager giftsTab;
	public TabManager receivedTab;
	
	public GameObject[] giftsHolders;
	public UILocalize[] boostersTitles;
	public GameObject[] baseBoostersHolders;
	public GameObject[] boostersBackgrounds;
	public UISprite[] giftSprites;
	public ChooseGiftButtonManager[] sendGiftButtons;
	
	public GameObject topScrollBarButton;
	public GameObject bottomScrollBarButton;
	public GameObject scrollBar;
	public GameObject giftsListArea;
	
	public UIGrid grid;
	public GiftLineManager defGiftLine;
	
	public GameObject noGiftsDescription;
	public GameObject noGiftsAskButton;
	
	[HideInInspector] public int tabMode = 1;//1 - sending, 2 - recieved;
	[HideInInspector] public bool clickAllowed = false;
	
	[HideInInspector] public List<GiftLineManager> initedGifts;
	
	private bool gridInited = false;
	private bool giftsLinesInited = false;
	private bool giftsAreaInited = false;
	
	public override void InitDialog() {
		base.InitDialog();
		
		if (tabMode == 1) {
			InitSendGifts();
		} 
		
		if (tabMode == 2) {
			InitRecievedGifts();
		}
	}
	
	public override void DoAction(string actionType = "") {
		if (actionType == "askfriends") {
			DialogsController.Instance.CloseImmediately(gameObject);
			SelectFriendsDialog dialog = DialogsController.Instance.GetSelectFriendsDialog();
			dialog.forGift = "invite";
			DialogsController.Instance.Show(dialog.gameObject);
		}
	}
	
	public void RemoveLine(GameObject line) {
		StartCoroutine(RemoveLineC(line));
	}
	
	public IEnumerator RemoveLineC(GameObject line) {
		// Destroy takes effect at the end of the frame, so the grid only repositions after the
		// delay, once the line is really gone.
		Destroy(line);
		
		yield return new WaitForSeconds(0.2f);
		StartCoroutine(FixList());
	}
	
	IEnumerator FixList() {
		// A temporary extra line is added and then removed so the grid and scroll view recompute
		// their bounds after a line is deleted.
		GameObject lastLine = Instantiate(defGiftLine.gameObject) as GameObject;
		lastLine.transform.parent = grid.transform;
		lastLine.name = "FixList";
		lastLine.transform.localScale = Vector3.one;
		NGUITools.SetActive(lastLine, true);
		
		grid.repositionNow = true;
		
		yield return new WaitForSeconds(0.1f);
		Destroy(lastLine);
		
		UIScrollBar bar = scrollBar.GetComponent<UIScrollBar>();
		grid.repositionNow = true;
		// Moving the bar away and back forces the scroll view to refresh its content position. It
		// ends at the same value.
		bar.value = bar.value - 0.15f;

		yield return new WaitForSeconds(0.1f);
		bar.value = bar.value  + 0.15f;
		
		
		// Null checks are needed because lines removed through RemoveLine remain in initedGifts as
		// destroyed objects.
		foreach (GiftLineManager man in initedGifts) {
			if (man != null && man.gameObject != null)
				NGUITools.SetActive(man.gameObject, false);
		}
		
		// The lines are hidden for one frame and then shown again so NGUI rebuilds their widgets.
		yield return new WaitForEndOfFrame();
		foreach (GiftLineManager man in initedGifts) {
			if (man != null && man.gameObject != null)
				NGUITools.SetActive(man.gameObject, true);
		}
		
	}
	
	private void InitSendGifts() {
		if (scrollBar.activeInHierarchy)
			NGUITools.SetActive(scrollBar, false);
		if (topScrollBarButton.activeInHierarchy)
			NGUITools.SetActive(topScrollBarButton, false);
		if (bottomScrollBarButton.activeInHierarchy)
			NGUITools.SetActive(bottomScrollBarButton, false);
		if (giftsListArea.activeInHierarchy)
			NGUITools.SetActive(giftsListArea, false);
		
		if (noGiftsDescription.activeInHierarchy)
			NGUITools.SetActive(noGiftsDescription, false);
		if (noGiftsAskButton.activeInHierarchy)
			NGUITools.SetActive(noGiftsAskButton, false);
		
		// Holds one booster key per visual slot. Slots beyond the number of giftable boosters stay
		// null and keep their previous contents.
		string[] boosters = new string[boostersTitles.Length];
		
		int counter = 0;
		foreach (KeyValuePair<string, Booster> bstr in GameController.Instance.boosters) {
			if (bstr.Value.canBeGift) {
				boosters[counter] = bstr.Key;
				UDebug.Log("add to gifts - " + bstr.Key);
				counter++;
				// Stops once every slot is filled, so any further giftable boosters are not shown.
				if (counter >= boosters.Length) break;
			}
		}
		
		for (int i = 0; i < boostersTitles.Length; i++) {
			if (!boostersTitles[i].gameObject.activeInHierarchy)
				NGUITools.SetActive(boostersTitles[i].gameObject, true);
			if (!baseBoostersHolders[i].activeInHierarchy)
				NGUITools.SetActive(baseBoostersHolders[i], true);
			if (!boostersBackgrounds[i].activeInHierarchy)
				NGUITools.SetActive(boostersBackgrounds[i], true);
			if (!giftSprites[i].gameObject.activeInHierarchy)
				NGUITools.SetActive(giftSprites[i].gameObject, true);
			if (!sendGiftButtons[i].gameObject.activeInHierarchy)
				NGUITools.SetActive(sendGiftButtons[i].gameObject, true);
			
			if (!String.IsNullOrEmpty(boosters[i])) {
				boostersTitles[i].key = "gift_" + (GameController.Instance.boosters[boosters[i]].name);
				// These two booster names use localization keys that differ from the "gift_" +
				// name pattern.
				if (GameController.Instance.boosters[boosters[i]].name == "breakice") {
					boostersTitles[i].key = "gift_destroy";
				}
				if (GameController.Instance.boosters[boosters[i]].name == "addmoves") {
					boostersTitles[i].key = "gift_moves";
				}
				sendGiftButtons[i].giftId = boosters[i];
				// The sprite name is built from the dictionary key, not from the booster's name
				// field, so the atlas must contain "gift_<key>_icon".
				giftSprites[i].spriteName = "gift_" + boosters[i] + "_icon";
				giftSprites[i].MakePixelPerfect();
			}
			
		}
		
		giftsTab.SetActive();
		receivedTab.SetUnActive();
	}
	
	private void InitRecievedGifts() {
		
		for (int i = 0; i < boostersTitles.Length; i++) {
			if (boostersTitles[i].gameObject.activeInHierarchy)
				NGUITools.SetActive(boostersTitles[i].gameObject, false);
			if (baseBoostersHolders[i].activeInHierarchy)
				NGUITools.SetActive(baseBoostersHolders[i], false);
			if (boostersBackgrounds[i].activeInHierarchy)
				NGUITools.SetActive(boostersBackgrounds[i], false);
			if (giftSprites[i].gameObject.activeInHierarchy)
				NGUITools.SetActive(giftSprites[i].gameObject, false);
			if (sendGiftButtons[i].gameObject.activeInHierarchy)
				NGUITools.SetActive(sendGiftButtons[i].gameObject, false);
		}
		
		if (noGiftsDescription.activeInHierarchy)
			NGUITools.SetActive(noGiftsDescription, false);
		if (noGiftsAskButton.activeInHierarchy)
			NGUITools.SetActive(noGiftsAskButton, false);
		
		if (!scrollBar.activeInHierarchy) 
			NGUITools.SetActive(scrollBar, true);
		StartCoroutine(InitScrollBar());
		
		if (!topScrollBarButton.activeInHierarchy)
			NGUITools.SetActive(topScrollBarButton, true);
		if (!bottomScrollBarButton.activeInHierarchy)
			NGUITools.SetActive(bottomScrollBarButton, true);
		if (!giftsListArea.activeInHierarchy)
			NGUITools.SetActive(giftsListArea, true);
		
		giftsTab.SetUnActive();
		receivedTab.SetActive();
		
		// The existing lines are rebuilt only when the received list no longer matches them in
		// order, sender and name. Otherwise they are reused.
		if (GiftsDifferencesExists()) {
			if (initedGifts != null && initedGifts.Count > 0) {
				for (int i = 0; i < initedGifts.Count; i++) {
					Destroy(initedGifts[i].gameObject);
				}
			}
			giftsLinesInited = false;
		}
		
		if (!giftsLinesInited)
			StartCoroutine(ShowGiftsLines());
		
		if (GiftsController.Instance.gifts == null || GiftsController.Instance.gifts.Count == 0) {
			NGUITools.SetActive(noGiftsDescription, true);
			NGUITools.SetActive(noGiftsAskButton, true);
			NGUITools.SetActive(topScrollBarButton, false);
			NGUITools.SetActive(bottomScrollBarButton, false);
		}
		
		// With fewer than 5 gifts the list fits without scrolling, so the arrow buttons are
		// hidden.
		if (GiftsController.Instance.gifts != null && GiftsController.Instance.gifts.Count < 5) {
			NGUITools.SetActive(topScrollBarButton, false);
			NGUITools.SetActive(bottomScrollBarButton, false);
		}
	}
	
	
	private IEnumerator ShowGiftsLines() {
		UIScrollBar bar = scrollBar.GetComponent<UIScrollBar>();
		UISprite barPanel = scrollBar.GetComponent<UISprite>();
		barPanel.alpha = 0;
		
	
		if (!gridInited) {
			gridInited = true;
			// This scaling is guarded by gridInited because multiplying again on each reopen would
			// compound the cell size.
			grid.cellWidth  = grid.cellWidth  * GameController.Instance.dialogsMulty;
			grid.cellHeight = grid.cellHeight * GameController.Instance.dialogsMulty;
		}
		
		// One frame is allowed after activation before lines are added.
		yield return new WaitForEndOfFrame();
		
		initedGifts = new List<GiftLineManager>();
		int counter = 0;
		
		if (GiftsController.Instance.gifts != null) {
			foreach (Gift g in GiftsController.Instance.gifts) {
				UDebug.Log("add line " + g.name);
				GameObject lineGO = Instantiate(defGiftLine.gameObject) as GameObject;
				lineGO.transform.parent = grid.transform;
				lineGO.transform.localScale = Vector3.one;
				// Each line starts offset, and the grid reposition below places it at its cell.
				lineGO.transform.localPosition = new Vector3(0, 100, 0);
				NGUITools.SetActive(lineGO, true);
				
				UIDragScrollView dragScrollView = lineGO.GetComponent<UIDragScrollView>();
				dragScrollView.scrollView = giftsListArea.GetComponent<UIScrollView>();
				
				GiftLineManager man = lineGO.GetComponent<GiftLineManager>();
				man.num = counter;
				man.gift = g;
				man.dialog = this;
				man.Init();
				
				initedGifts.Add(man);
				
				counter++;
			}
		}
		
		
		grid.repositionNow = true;
		// A value just above zero pushes the scroll bar to refresh while staying at the top.
		bar.value = 0.001f;
		
		yield return new WaitForEndOfFrame();
		
		UIPanel scrollArea = giftsListArea.GetComponent<UIPanel>();
		Vector4 clipRange = scrollArea.clipRange;
		// A one-unit nudge to the clip range makes the panel recalculate its clipping after the
		// new lines appear.
		clipRange.y = clipRange.y + 1;
		scrollArea.clipRange = clipRange;
		
		// The bar fades in over 5 frames (alpha 0.2, 0.4, and so on up to 1), and the thumb height
		// is pinned to 330 on each frame.
		for (int i = 1; i <= 5; i++) {
			barPanel.alpha = i/5.0f;
			bar.foregroundWidget.height = 330;
			yield return new WaitForEndOfFrame();
		}
		
		scrollBar.BroadcastMessage("MakePixelPerfect", SendMessageOptions.DontRequireReceiver);
		
		yield return new WaitForEndOfFrame();
		
		grid.repositionNow = true;
		bar.value = bar.value - 0.15f;
		yield return new WaitForSeconds(0.1f);
		bar.value = bar.value  + 0.15f;
		
		// Lines should only accept clicks after layout has settled.
		clickAllowed = true;
		
		giftsLinesInited = true;
		NGUITools.SetDirty(bar);
	}
	
	private IEnumerator InitScrollBarAlpha() {
		UIPanel barPanel = scrollBar.GetComponent<UIPanel>();
		for (int i = 1; i <= 10; i++) {
			barPanel.alpha = i/10.0f;
			yield return new WaitForEndOfFrame();
		}
		scrollBar.BroadcastMessage("MakePixelPerfect", SendMessageOptions.DontRequireReceiver);
	}
	
	private bool GiftsDifferencesExists() {
		// With no lines built yet the list always counts as changed, which forces the first build.
		if (initedGifts == null) return true;
		
		if (initedGifts.Count == 0) return true;
		
		for (int i = 0; i < initedGifts.Count; i++) {
			// If more lines exist than gifts, gifts were removed. Extra gifts beyond the built
			// lines are not detected by this loop.
			if (i >= GiftsController.Instance.gifts.Count) return true;
			// A gift's identity is taken as sender id concatenated with the gift name.
			if (initedGifts[i].gift.fromFBID + initedGifts[i].gift.name != GiftsController.Instance.gifts[i].fromFBID + GiftsController.Instance.gifts[i].name)
				return true;
		}
		
		return false;
	}
	
	IEnumerator InitScrollBar() {
		UISprite scrollPanel = scrollBar.GetComponent<UISprite>();
		scrollPanel.alpha = 0;
		
		UIPanel giftsPanel = giftsListArea.GetComponent<UIPanel>();
		giftsPanel.alpha = 0;
		
		yield return new WaitForEndOfFrame();
		
		float multy = GameController.Instance.dialogsMulty;
		
		UIScrollBar scrollBarComponent = scrollBar.GetComponent<UIScrollBar>();
		scrollBarComponent.value = 0.001f;
		
		Vector4 clipping = giftsPanel.clipRange;
		// The clip size is scaled by dialogsMulty to match the scaled grid cells. It is applied
		// once only, guarded by giftsAreaInited, so it does not compound.
		clipping.w *= multy;
		clipping.z *= multy;
		
		if (!giftsAreaInited) {
			giftsAreaInited = true;
			giftsPanel.clipRange = clipping;
		}
		
		giftsPanel.alpha = 1;
	}
	
	protected override void InitSpecialElements() {
		float multy = GameController.Instance.dialogsMulty;
	}
	
	
	
	
}
