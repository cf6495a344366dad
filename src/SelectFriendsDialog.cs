/*
 * Builds a scrollable grid of friend boxes for inviting or gifting. InitDialog picks the candidate
 * friend IDs, and the ShowFriends coroutine then clones a template box for each friend, pads the
 * grid with placeholder boxes and applies select-all. Send gathers the checked IDs and passes them
 * to FacebookController as one comma-joined list. Search mode opens the touch keyboard, and Update
 * polls it every frame, rebuilding the list whenever the text changes. Every rebuild goes through
 * CleanFriendsList first, because ShowFriends replaces friendsBoxes without destroying the old
 * boxes; it also stops a rebuild still running, so boxes of an earlier search are not added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class SelectFriendsDialog : DialogsParent {
	public UILocalize title;
	public UILocalize description;
	public UILabel searchText;
	public UILocalize searchTextTitle;

	public GameObject scrollBar;
	public GameObject friendsListArea;
	public UIGrid grid;
	public UIToggle selectAllCheckbox;
	public FriendBoxManager defFriendBox;
	public FriendBoxManager fakeFriendBox;
	public GameObject topArrow;
	public GameObject bottomArrow;

	[HideInInspector]
	public string forGift;
	[HideInInspector]
	public bool autoselectAll = false;

	/// <summary>
	/// Guards the one-time scaling of the grid cells by dialogsMulty, so reopening or searching
	/// does not multiply the size again.
	/// </summary>
	private bool gridInited = false;

	private string searchPostfix = string.Empty;
	private float searchPostfixChangeDelta = 0.5f;
	private List<FriendBoxManager> friendsBoxes = null;
	private bool searchMode = false;
	/// <summary>
	/// Last keyboard text seen by Update, without the cursor postfix; a change in it triggers a
	/// list rebuild.
	/// </summary>
	private string originalSearchText;
	private float searchLastTimePostfixChange = 0;
	private TouchScreenKeyboard keyboard;
	private List<string> friendstoShow;

	/// <summary>
	/// Candidate lists longer than this are shuffled and cut to this many before display.
	/// </summary>
	private int maxFriends = 50;

	public override void InitDialog() {
		base.InitDialog();
		
		InitFriendsToShow();
		searchText.text = string.Empty;

		// Makes the next ShowFriends tick every real friend; ShowFriends clears the flag
		// afterwards.
		autoselectAll = true;

		if (GameController.Instance.friends != null && GameController.Instance.friends.Count > 0) {
			
			if (friendsBoxes != null && friendsBoxes.Count > 0) {
				CleanFriendsList();
			}

			StartCoroutine("ShowFriends");
		}
	}

	public override void DoAction(string actionType = "") {
		if (actionType == "Send") {

			if (friendsBoxes == null || friendsBoxes.Count == 0) {
				Debug.LogWarning("[SelectFriendsDialog] [DoAction] this.initedFriends NOT inited or COUNT = 0");
				return;
			}

			// Only boxes with a ticked checkbox contribute their fid; an empty result shows a
			// localized prompt instead of sending.
			List<string> idsToInvite = new List<string>();
			foreach (FriendBoxManager man in friendsBoxes) {
				if (man.checkbox.value) {
					idsToInvite.Add(man.friendData.fid);
				}
			}

			if (idsToInvite.Count > 0) {
				SendToFriends(idsToInvite);
			} else {
				SimpleMessageDialog dialog = DialogsController.Instance.GetSimpleMessageDialog();
				dialog.title = "Dialogs.SelectFriends.ChooseFriendTitle";
				dialog.message = "Dialogs.SelectFriends.ChooseFriendMessage";
				DialogsController.Instance.Show(dialog.gameObject, false, true);
			}
		}

		if (actionType == "StartSearch") {
			// Clearing select-all first means a list rebuilt by a search shows unticked, because
			// ShowFriends then calls OnSelectAll with false.
			selectAllCheckbox.value = false;
			if (searchMode == false) {
				searchMode = true;
				EnableSearchMode();	
			} else {	//close
				searchMode = false;
				DisableSearchMode();
			}
		}
	}

	private void SendToFriends(List<string> ids) {
		// All IDs go in one call with amount 1; for example, ["12","34"] becomes "12,34". The
		// dialog closes right after.
		FacebookController.Instance.SendGiftToUser(string.Join(",", ids.ToArray()), forGift, 1);
		DialogsController.Instance.Close(this.gameObject, true);
	}

	private IEnumerator ShowFriends() {

		UIScrollView friendsListPanel = friendsListArea.GetComponent<UIScrollView>();
		UIScrollBar bar = scrollBar.GetComponent<UIScrollBar>();

		NGUITools.SetActive(defFriendBox.gameObject, false);

		if (!gridInited) {
			gridInited = true;
			grid.cellWidth *= GameController.Instance.dialogsMulty;
			grid.cellHeight *= GameController.Instance.dialogsMulty;
			InitSpecialElements();
		}

		// With more than maxFriends candidates the list is shuffled and trimmed, so each rebuild
		// can show a different random subset.
		if (friendstoShow.Count > maxFriends) {
			RandomizeFriendsList();
		}

		yield return new WaitForEndOfFrame(); //try fix bug with scroolbar (work not always)

		friendsBoxes = new List<FriendBoxManager>();
		int counter = 0;
		// IDs missing from the friends dictionary and the player's own ID are skipped, so counter
		// counts only the boxes actually created.
		for (int i=0; i<friendstoShow.Count; i++) {
			if (!GameController.Instance.friends.ContainsKey(friendstoShow[i])) {
				Debug.LogWarning("[SelectFriendsDialog] [ShowFriends] Key Error! entry.Key '" + friendstoShow[i] + "' not found in GameController.Instance.friends");
				continue;
			}
			
			if (friendstoShow[i] == UserController.Instance.fbID) continue;

			GameObject go = Instantiate(defFriendBox.gameObject) as GameObject;
			go.transform.parent = grid.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;

			FriendBoxManager man = go.GetComponent<FriendBoxManager>();
			man.friendData = GameController.Instance.friends[friendstoShow[i]];
			man.Init(friendsListPanel);
			friendsBoxes.Add(man);

			NGUITools.SetActive(go, true);

			
			man.checkbox.value = false;

			counter++;

			// For the first six list positions the grid is repositioned and a frame is yielded
			// after each box. The top rows lay out first, and the remaining boxes are added within
			// one frame.
			if (i < 6) {
				grid.repositionNow = true;
				bar.value = 0.001f;
				yield return new WaitForEndOfFrame();
			}
		}

		//if friends.Count < 8 - fill empty friends
		if (counter < 8) {
			// Placeholder boxes have no friendData and keep the grid at least eight cells; for
			// example, 3 friends get 5 placeholders.
			int startCounter = counter;
			for (int i = startCounter; i < 8; i++) {

				GameObject go = Instantiate(fakeFriendBox.gameObject) as GameObject;
				go.transform.parent = grid.transform;
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;
				
				FriendBoxManager man = go.GetComponent<FriendBoxManager>();
				man.Init(friendsListPanel);
				friendsBoxes.Add(man);

				NGUITools.SetActive(go, true);			
				
				man.checkbox.value = false;
				counter++;
			}
		}

		// Above eight boxes, the last row is filled to a multiple of four. For example, 10 boxes
		// gives finishCounter (10/4 + 1) * 4 = 12, so 2 placeholders are added; a multiple of 4
		// gets none.
		if (counter > 8 && counter % 4 > 0) {
			int startCounter = counter;
			int finishCounter = ((counter / 4) + 1) * 4;
			for (int i = startCounter; i < finishCounter; i++) {
				
				GameObject go = Instantiate(fakeFriendBox.gameObject) as GameObject;
				go.transform.parent = grid.transform;
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;
				
				FriendBoxManager man = go.GetComponent<FriendBoxManager>();
				man.Init(friendsListPanel);
				friendsBoxes.Add(man);
				
				NGUITools.SetActive(go, true);		
				
				man.checkbox.value = false;
				counter++;
			}
		}

		Debug.Log("[SelectFriendsDialog] [ShowFriends] after [foreach]");
		grid.repositionNow = true;
		bar.value = 0.001f;
		yield return new WaitForEndOfFrame();
		

		// The first build after opening ticks select-all; later builds reapply whatever the
		// select-all toggle currently shows.
		if (autoselectAll) {
			selectAllCheckbox.value = true;
			OnSelectAll();
			autoselectAll = false;
		} else {
			OnSelectAll();
		}

		// Arrows and always-visible scroll bars appear only when nine or more IDs were chosen.
		// Toggling enabled off and on makes the scroll view pick up the new setting.
		if (friendstoShow.Count < 9) {
			NGUITools.SetActive(topArrow, false);
			NGUITools.SetActive(bottomArrow, false);
			friendsListPanel.showScrollBars = UIScrollView.ShowCondition.OnlyIfNeeded;
			friendsListPanel.enabled = false;
			friendsListPanel.enabled = true;
		} else {
			NGUITools.SetActive(topArrow, true);
			NGUITools.SetActive(bottomArrow, true);
			friendsListPanel.showScrollBars = UIScrollView.ShowCondition.Always;
			friendsListPanel.enabled = false;
			friendsListPanel.enabled = true;
		}
	}


	/// <summary>
	/// Rebuilds friendstoShow from every friend, keeping not-installed friends for invites and
	/// installed ones for gifts, then drops the player's own ID.
	/// </summary>
	private void InitFriendsToShow() {
		friendstoShow = new List<string>();
		bool isForInstalled = true;


		if (string.IsNullOrEmpty(forGift) || forGift == "invite") {
			isForInstalled = false;
		}

		foreach (string key in GameController.Instance.friends.Keys) {
			if (!isForInstalled) {
				if (GameController.Instance.friends[key].installed == false) {
					friendstoShow.Add(key);
				}
			} else {
				if (GameController.Instance.friends[key].installed == true) {
					friendstoShow.Add(key);
				}	
			}
		}

		friendstoShow.Remove(UserController.Instance.fbID);
	}

	/// <summary>
	/// An empty search restores the full filtered list. Otherwise a friend matches only when the
	/// name starts with the text, ignoring case, so "an" matches "Anna" but not "Joanna"; the
	/// installed rule still applies.
	/// </summary>
	private void UpdateFriendsList(string searchText) {
		
		if (string.IsNullOrEmpty(searchText)) {
			InitFriendsToShow();
			CleanFriendsList();
			StartCoroutine("ShowFriends");
		} else {

			bool isForInstalled = true;

			if (string.IsNullOrEmpty(forGift) || forGift == "invite") {
				isForInstalled = false;
			}
			     
			friendstoShow = new List<string>();
			foreach(KeyValuePair<string, Friend> friend in GameController.Instance.friends) {

				bool isOK = false;

				if (friend.Key == UserController.Instance.fbID) continue;
				
				if (friend.Value.name != null && friend.Value.name.IndexOf(searchText, System.StringComparison.OrdinalIgnoreCase) == 0) {
					isOK = true;
				}

				if (!isForInstalled) {
					if (GameController.Instance.friends[friend.Key].installed == true)
						isOK = false;
				} else {
					if (GameController.Instance.friends[friend.Key].installed == false)
						isOK = false;
				}

				if (isOK) {
					friendstoShow.Add(friend.Key);
				}
			}
			
			CleanFriendsList();
			StartCoroutine("ShowFriends");
		}
	}

	/// <summary>
	/// DestroyImmediate removes the tracked boxes before the grid scan, so the scan only catches
	/// FriendBoxManager objects under the grid that the list did not hold.
	/// </summary>
	private void CleanFriendsList() {
	
		StopCoroutine("ShowFriends");
		if (friendsBoxes == null) {
			friendsBoxes = new List<FriendBoxManager>();
		}

		Debug.Log("[SelectFriendsDialog] [CleanFriendsList] this.friendsBoxes.Count = " + friendsBoxes.Count);
		//remove items from list
		for (int i = 0; i < friendsBoxes.Count; i++) {
			DestroyImmediate(friendsBoxes[i].gameObject);
		}
		
		FriendBoxManager[] friendBoxes = grid.transform.GetComponentsInChildren<FriendBoxManager>();
		
		foreach (FriendBoxManager friendBox in friendBoxes) {
			DestroyImmediate(friendBox.gameObject);
		}

		friendsBoxes = new List<FriendBoxManager>();
	}

	protected override void InitSpecialElements()
	{
		// Scales the whole clip vector, centre and size, by dialogsMulty to match the scaled grid
		// cells.
		float mult = GameController.Instance.dialogsMulty;
		UIPanel friendsPanel = friendsListArea.GetComponent<UIPanel>();

		Vector4 clipR = friendsPanel.clipRange;
		clipR *= mult;
		friendsPanel.clipRange = clipR;
	}

	private void OnSelectAll() {
		if (selectAllCheckbox.value) {
			StartCoroutine(SelectAll(true));
		} else {
			StartCoroutine(SelectAll(false));
		}
	}
	
	/// <summary>
	/// Placeholder boxes, which have no friendData, are always left unticked whatever action is.
	/// </summary>
	private IEnumerator SelectAll(bool action) {

		
		UDebug.Log("action = " + action);
		// try fix bag with scrollbar
		if (friendsBoxes == null || friendsBoxes.Count == 0) yield break;
		for (int i=0; i<friendsBoxes.Count; i++) {
			if (friendsBoxes[i].friendData == null) {
				friendsBoxes[i].checkbox.value = false;
			} else {
				friendsBoxes[i].checkbox.value = action;
			}
		}

		// Shifting the bar by 0.002 and back after a frame, with a grid reposition in between,
		// makes the scroll view refresh its layout.
		UIScrollBar bar = scrollBar.GetComponent<UIScrollBar>();
		bar.value += 0.002f; 
		yield return new WaitForEndOfFrame();
		grid.repositionNow = true;
		bar.value -= 0.002f;
	}

	private void EnableSearchMode() {
		searchText.text = string.Empty;
		keyboard = TouchScreenKeyboard.Open(string.Empty);
	}

	private void DisableSearchMode() {
		// title update between open-close
		searchTextTitle.Localize();
		keyboard = null;
		searchMode = false;
	}

	/// <summary>
	/// While searching, a "|" cursor after the typed text toggles every searchPostfixChangeDelta
	/// seconds, and each text change rebuilds the list. Cancel leaves search through
	/// DisableSearchMode; done shows the text without the cursor and leaves search but keeps the
	/// keyboard reference.
	/// </summary>
	void Update() {
		if (searchMode) {
			if (searchLastTimePostfixChange + searchPostfixChangeDelta < Time.time) {
				searchLastTimePostfixChange = Time.time;
				if (string.IsNullOrEmpty(searchPostfix)) {
					searchPostfix = "|";
				} else {
					searchPostfix = string.Empty;
				}

				searchText.text = originalSearchText + searchPostfix;
			}

			if (keyboard != null) {
				if (originalSearchText != keyboard.text) {
					originalSearchText = keyboard.text;
					searchText.text = originalSearchText + searchPostfix;
					UpdateFriendsList(originalSearchText);
				}

				if (keyboard.wasCanceled == true) {
					DisableSearchMode();
				}

				if (keyboard.done == true) {
					searchText.text = originalSearchText;
					searchMode = false;
				}
			}
		}
	}

	/// <summary>
	/// Swaps each position with a random one from the whole list, then keeps the first maxFriends;
	/// with 70 IDs, the 20 from index 50 onward are removed.
	/// </summary>
	private void RandomizeFriendsList() {
		
		for(int i=0;i<friendstoShow.Count;i++)
		{
			string tmp = friendstoShow[i];
			int rand  =  Random.Range(0, friendstoShow.Count);
			friendstoShow[i] = friendstoShow[rand];
			friendstoShow[rand] = tmp;
		}
		
		int listCount = friendstoShow.Count; // safe counting
		if (listCount >= maxFriends) {
			friendstoShow.RemoveRange(maxFriends, listCount - maxFriends);
		}
	}
}
