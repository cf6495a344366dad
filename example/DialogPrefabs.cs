// The example's dialog prefabs: what the Unity editor's saved dialog prefabs hold. One prefab per
// dialog the code creates by name (DialogsController.CreateDialog), with its dialog component, the
// buttons the code sends clicks to, the labels that show its values and the project-typed fields
// wired. Widgets no project code points at are left to the engine stand-in's blank children.
using UnityEngine;

namespace Example
{
	public static class DialogPrefabs
	{
		static GameObject[] all;

		/// <summary>
		/// The dialog prefabs for Dialogs.dialogsWindows, built on the first call, which must come
		/// from a scene builder (the engine then fills their blank fields). Prefabs are outside the
		/// scenes, so they outlive scene loads and Engine.Reset.
		/// </summary>
		public static GameObject[] All()
		{
			if(all != null && all[0] != null) return all;
			all = new GameObject[] {
				LevelDialogPhone(), LevelOverDialog(), BuyCoinsDialog(), BuyLivesDialog(), BuyExtraDialog(),
				GiftsDialog(), SettingsDialog(), SimpleMessageDialog(), SelectFriendsDialog(), FBloginDialog(),
				Actions<NeedCoinsDialog>("NeedCoinsDialog", "buy", "cancel"), Actions<PauseDialog>("PauseDialog", "resume"),
				Actions<ExitDialog>("ExitDialog", "exit", "resume"), TrophiesDialog(), BuyBoosterDialog(),
				SettingsDialogNew(), MapLoadingDialog(), GametypeDialog(), FreeCoinsDialog(),
				UnlockedItemDialog(), PassFriendDialog(), DailyBonusDialog(),
				// Out of moves: buy more for cash or give up the level.
				Actions<BuyMovesDialog>("BuyMovesDialog", "buy", "cancel"), ConnectionProblemDialog(),
			};
			return all;
		}

		// ---- pieces ----

		/// <summary>The prefab root (inactive: Show activates it) holding the dialog component.</summary>
		static T Root<T>(string name) where T : DialogsParent
		{
			GameObject go = SceneKit.Prefab(name);
			go.SetActive(false);
			return go.AddComponent<T>();
		}

		static T Add<T>(Component parent, string name) where T : Component
		{
			return SceneKit.Obj<T>(name, parent.gameObject);
		}

		/// <summary>A localized label: UILocalize writes its text into the UILabel beside it.</summary>
		internal static UILocalize Loc(Component parent, string name)
		{
			GameObject go = SceneKit.Obj(name, parent.gameObject);
			go.AddComponent<UILabel>();
			return go.AddComponent<UILocalize>();
		}

		/// <summary>A button whose click calls dialog.DoAction(action); named after the action.</summary>
		static DialogActionButtonManager Action(DialogsParent dialog, string action)
		{
			DialogActionButtonManager b = Add<DialogActionButtonManager>(dialog, action);
			b.dialog = dialog;
			b.actionName = action;
			return b;
		}

		/// <summary>A dialog whose only buttons are its actions.</summary>
		static GameObject Actions<T>(string name, params string[] actions) where T : DialogsParent
		{
			T d = Root<T>(name);
			foreach(string action in actions) Action(d, action);
			return d.gameObject;
		}

		/// <summary>The dialog's close cross.</summary>
		static void Close(DialogsParent dialog, string name = "Close")
		{
			Add<CloseDialogButtonManager>(dialog, name).dialog = dialog.gameObject;
		}

		static T WithCollider<T>(T c) where T : Component
		{
			c.gameObject.AddComponent<BoxCollider>();
			return c;
		}

		static UITexture Avatar(Component parent, string name)
		{
			UITexture t = Add<UITexture>(parent, name);
			t.material = new Material(Shader.Find("Unlit/Transparent Colored"));
			return t;
		}

		/// <summary>A hidden tooltip with its localized texts.</summary>
		internal static TooltipManager Tooltip(Component parent, string name = "tooltip")
		{
			TooltipManager t = Add<TooltipManager>(parent, name);
			// Hidden as Hide leaves it: the panel off (the long-press handlers show it only then).
			t.panel = t.gameObject.AddComponent<UIPanel>();
			t.panel.enabled = false;
			t.text = Loc(t, "text");
			t.title = Loc(t, "title");
			t.description = Loc(t, "description");
			t.gameObject.SetActive(false);
			return t;
		}

		// ---- map and level dialogs ----

		/// <summary>The level dialog (GetLevelDialog): prelevel boosters and play, or the finished level's result.</summary>
		static GameObject LevelDialogPhone()
		{
			LevelDialog d = Root<LevelDialog>("LevelDialogPhone");
			d.title = Loc(d, "title");
			d.title.value = "Level {0}";

			PlayLevelButtonManager play = Add<PlayLevelButtonManager>(d, "Play");
			play.levelDialog = d;
			play.buttonCollider = play.gameObject.AddComponent<BoxCollider>();
			play.title = Add<UILabel>(play, "title");
			d.playButton = play;
			d.playNow = play.title.gameObject.AddComponent<UILocalize>();

			d.arrowBoxBooster = Add<ArrowPointerAnimator>(d, "arrowBoxBooster").gameObject;
			d.arrowBoxBooster.SetActive(false);

			// Booster icons sit in their holders (BoosterIconManager reads transform.parent).
			Boosters[] types = { Boosters.addmoves, Boosters.colorbox, Boosters.starbomb };
			d.baseBoostersGameObjects = new GameObject[types.Length];
			d.baseBoostersHolders = new UISprite[types.Length];
			BoosterIconManager[] icons = new BoosterIconManager[types.Length];
			for(int i = 0; i < types.Length; i++)
			{
				d.baseBoostersHolders[i] = Add<UISprite>(d, "boosterHolder" + (i + 1));
				d.baseBoostersGameObjects[i] = d.baseBoostersHolders[i].gameObject;
				icons[i] = Add<BoosterIconManager>(d.baseBoostersHolders[i], types[i] + "Booster");
				icons[i].levelDialog = d;
				icons[i].boosterType = types[i];
			}
			d.addMovesBooster = icons[0];
			d.colorBoxBooster = icons[1];
			d.starBombBooster = icons[2];

			// Leaderboard lines: the player, friends and invites.
			d.topPlayersPanel = Add<UIPanel>(d, "topPlayersPanel");
			d.playersLines = new Player[5];
			for(int i = 0; i < d.playersLines.Length; i++)
			{
				Player p = Add<Player>(d.topPlayersPanel, "Player" + (i + 1));
				p.dialog = d;
				p.avatar = Avatar(p, "avatar");
				p.button = WithCollider(Add<PlayerLineButtonManager>(p, "button"));
				p.button.player = p;
				d.playersLines[i] = p;
			}

			LevelResultsManager results = Add<LevelResultsManager>(d, "resultsPanel");
			results.scores = Loc(results, "scores");
			results.scores.value = "{0}";
			d.resultsPanel = results;
			d.tooltip = Tooltip(d);
			InviteAllInLevelManager invite = Add<InviteAllInLevelManager>(d, "fbButton");
			invite.levelDialog = d;
			d.fbButton = invite.gameObject;
			Close(d);
			return d.gameObject;
		}

		/// <summary>The end-of-level result (GetLevelOverDialog).</summary>
		static GameObject LevelOverDialog()
		{
			LevelOverDialog d = Root<LevelOverDialog>("LevelOverDialog");
			d.spritesAlphas = new TweenAlpha[0];
			d.title = Loc(d, "title");
			BuyMovesPromptButton buy = WithCollider(Add<BuyMovesPromptButton>(d, "buyMovesButton"));
			buy.dialog = d.gameObject;
			d.buyMovesButton = buy;
			Action(d, "exit");
			return d.gameObject;
		}

		/// <summary>An in-level booster offer (BoosterIngameIconManager, MovesPromptManager).</summary>
		static GameObject BuyBoosterDialog()
		{
			BuyBoosterDialog d = Root<BuyBoosterDialog>("BuyBoosterDialog");
			d.boosterDescription = Loc(d, "boosterDescription");
			CoinsButtonManager coins = Add<CoinsButtonManager>(d, "coinsButton");
			coins.tooltip = Tooltip(coins);
			d.coinsButton = coins;
			Action(d, "purchase");
			Action(d, "cancel");
			return d.gameObject;
		}

		static GameObject MapLoadingDialog()
		{
			// Nothing in the code closes it: the player does, with its cross.
			MapLoadingDialog d = Root<MapLoadingDialog>("MapLoadingDialog");
			Close(d);
			return d.gameObject;
		}

		/// <summary>The daily bonus with an avatar per friend who plays.</summary>
		static GameObject DailyBonusDialog()
		{
			DailyBonusDialog d = Root<DailyBonusDialog>("DailyBonusDialog");
			d.friendAvatars = new FriendAvatarManager[5];
			for(int i = 0; i < d.friendAvatars.Length; i++) d.friendAvatars[i] = Add<FriendAvatarManager>(d, "friend" + (i + 1));
			Action(d, "take");
			return d.gameObject;
		}

		static GameObject SimpleMessageDialog()
		{
			SimpleMessageDialog d = Root<SimpleMessageDialog>("SimpleMessageDialog");
			d.titleLoc = Loc(d, "title");
			d.descriptionLoc = Loc(d, "description");
			Action(d, "ok");
			return d.gameObject;
		}

		/// <summary>The server can't be reached: a message and a button to try again.</summary>
		static GameObject ConnectionProblemDialog()
		{
			GameObject d = Actions<ConnectionProblemDialog>("ConnectionProblemDialog", "retry");
			Loc(d.transform, "description").key = "connection_problem";
			return d;
		}

		static GameObject UnlockedItemDialog()
		{
			UnlockedItemDialog d = Root<UnlockedItemDialog>("UnlockedItemDialog");
			d.title = Loc(d, "title");
			d.description = Loc(d, "description");
			Action(d, "share");
			Close(d);
			return d.gameObject;
		}

		static GameObject PassFriendDialog()
		{
			PassFriendDialog d = Root<PassFriendDialog>("PassFriendDialog");
			d.description = Loc(d, "description");
			Action(d, "share");
			Close(d);
			return d.gameObject;
		}

		static GameObject FreeCoinsDialog()
		{
			FreeCoinsDialog d = Root<FreeCoinsDialog>("FreeCoinsDialog");
			d.bonusCoins = Loc(d, "bonusCoins");
			d.animateCoin = Add<UIPanel>(d, "animateCoin");
			d.animateCoin.gameObject.SetActive(false);
			Action(d, "ok");
			return d.gameObject;
		}

		// ---- start, login and settings ----

		static GameObject GametypeDialog()
		{
			GametypeDialog d = Root<GametypeDialog>("GametypeDialog");
			foreach(string type in new string[] { "facebook", "guest" })
			{
				ChooseGameTypeButtonManager b = Add<ChooseGameTypeButtonManager>(d, type);
				b.type = type;
				b.dialog = d.gameObject;
			}
			return d.gameObject;
		}

		static GameObject FBloginDialog()
		{
			FBloginDialog d = Root<FBloginDialog>("FBloginDialog");
			ChooseGameTypeButtonManager b = Add<ChooseGameTypeButtonManager>(d, "facebook");
			b.type = "facebook";
			b.dialog = d.gameObject;
			Close(d);
			return d.gameObject;
		}

		/// <summary>Volumes and the language arrows; a changed language reloads the game on close.</summary>
		static GameObject SettingsDialog()
		{
			SettingsDialog d = Root<SettingsDialog>("SettingsDialog");
			UILocalize languageName = Loc(d, "languageName");
			ChangeLanguageButtonManager prev = Add<ChangeLanguageButtonManager>(d, "languagePrev");
			ChangeLanguageButtonManager next = Add<ChangeLanguageButtonManager>(d, "languageNext");
			prev.direction = -1;
			next.direction = 1;
			prev.languageName = next.languageName = languageName;
			Close(d);
			return d.gameObject;
		}

		/// <summary>The language picker: one flag per language GameController knows.</summary>
		static GameObject SettingsDialogNew()
		{
			SettingsDialogNew d = Root<SettingsDialogNew>("SettingsDialogNew");
			CloseSettingsManager close = Add<CloseSettingsManager>(d, "closeButton");
			close.dialog = d.gameObject;
			d.closeButton = close.gameObject;
			d.flags = new FlagManager[GameController.languages.Count];
			int i = 0;
			foreach(string locale in GameController.languages.Keys)
			{
				FlagManager f = Add<FlagManager>(d, "flag_" + locale);
				f.language = locale;
				f.title = Loc(f, "title");
				d.flags[i++] = f;
			}
			return d.gameObject;
		}

		// ---- buying ----

		/// <summary>Coin packs: box i shows the pack with Extra.id i + 2.</summary>
		static GameObject BuyCoinsDialog()
		{
			BuyCoinsDialog d = Root<BuyCoinsDialog>("BuyCoinsDialog");
			d.title = Loc(d, "title");
			d.description = Loc(d, "description");
			d.extraBoxes = new CoinsExtraBoxManager[4];
			for(int i = 0; i < d.extraBoxes.Length; i++) d.extraBoxes[i] = WithCollider(Add<CoinsExtraBoxManager>(d, "coins" + (i + 2)));
			Close(d);
			return d.gameObject;
		}

		/// <summary>Life packs: box i shows the pack with Extra.id i + 11.</summary>
		static GameObject BuyLivesDialog()
		{
			BuyLivesDialog d = Root<BuyLivesDialog>("BuyLivesDialog");
			d.title = Loc(d, "title");
			d.description = Loc(d, "description");
			d.extraBoxes = new LivesExtraBoxManager[4];
			for(int i = 0; i < d.extraBoxes.Length; i++) d.extraBoxes[i] = WithCollider(Add<LivesExtraBoxManager>(d, "lives" + (i + 11)));
			Close(d);
			return d.gameObject;
		}

		/// <summary>Coin, cash or life packs with a toggle each and one buy button.</summary>
		static GameObject BuyExtraDialog()
		{
			BuyExtraDialog d = Root<BuyExtraDialog>("BuyExtraDialog");
			d.title = Loc(d, "title");
			d.description = Loc(d, "description");
			d.extraBoxes = new ExtraBoxManager[5];
			for(int i = 0; i < d.extraBoxes.Length; i++) d.extraBoxes[i] = Add<ExtraBoxManager>(d, "box" + i);
			// The dialog's code reads six toggles (Buy maps coin packs 1-5 and 15 to them).
			d.checkBoxes = new UIToggle[6];
			for(int i = 0; i < d.checkBoxes.Length; i++) d.checkBoxes[i] = Add<UIToggle>(d, "check" + i);
			d.button = Add<BuyExtraButtonManager>(d, "Buy");
			d.button.dialog = d;
			Close(d);
			return d.gameObject;
		}

		// ---- friends, gifts, trophies ----

		/// <summary>Send gifts (one slot per giftable booster) or take received ones (a line per gift).</summary>
		static GameObject GiftsDialog()
		{
			GiftsDialog d = Root<GiftsDialog>("GiftsDialog");
			d.title = Loc(d, "title");
			d.giftsTab = Add<TabManager>(d, "giftsTab");
			d.giftsTab.tabName = 1;
			d.receivedTab = Add<TabManager>(d, "receivedTab");
			d.receivedTab.tabName = 2;
			d.giftsTab.giftsDialog = d.receivedTab.giftsDialog = d;

			int n = 3;
			d.giftsHolders = new GameObject[n];
			d.boostersTitles = new UILocalize[n];
			d.baseBoostersHolders = new GameObject[n];
			d.boostersBackgrounds = new GameObject[n];
			d.giftSprites = new UISprite[n];
			d.sendGiftButtons = new ChooseGiftButtonManager[n];
			for(int i = 0; i < n; i++)
			{
				GameObject slot = SceneKit.Obj("gift" + i, d.gameObject);
				d.giftsHolders[i] = slot;
				d.boostersTitles[i] = Loc(slot.transform, "title");
				d.baseBoostersHolders[i] = SceneKit.Obj("holder", slot);
				d.boostersBackgrounds[i] = SceneKit.Obj("background", slot);
				d.giftSprites[i] = SceneKit.Obj<UISprite>("sprite", slot);
				d.sendGiftButtons[i] = SceneKit.Obj<ChooseGiftButtonManager>("send", slot);
				d.sendGiftButtons[i].dialog = d.gameObject;
			}

			d.scrollBar = SceneKit.Obj("scrollBar", d.gameObject);
			UIScrollBar bar = d.scrollBar.AddComponent<UIScrollBar>();
			d.scrollBar.AddComponent<UISprite>();
			d.giftsListArea = SceneKit.Obj("giftsListArea", d.gameObject);
			d.giftsListArea.AddComponent<UIPanel>();
			d.giftsListArea.AddComponent<UIScrollView>();
			d.grid = Add<UIGrid>(d.giftsListArea.transform, "grid");
			SliderArrowGiftsButtonManager up = Add<SliderArrowGiftsButtonManager>(d, "topScrollBarButton");
			SliderArrowGiftsButtonManager down = Add<SliderArrowGiftsButtonManager>(d, "bottomScrollBarButton");
			up.direction = -1;
			down.direction = 1;
			up.dialog = down.dialog = d;
			up.scrollBar = down.scrollBar = bar;
			d.topScrollBarButton = up.gameObject;
			d.bottomScrollBarButton = down.gameObject;

			// The received-gift line the dialog copies into the grid (kept inactive).
			GiftLineManager line = Add<GiftLineManager>(d, "GiftLine");
			line.gameObject.AddComponent<UIDragScrollView>();
			line.description = Loc(line, "description");
			line.buttonTitle = Loc(line, "buttonTitle");
			line.button = Add<UISprite>(line, "button");
			line.button.gameObject.AddComponent<GiftLineButtonManager>().man = line;
			line.avatar = Avatar(line, "avatar");
			line.gameObject.SetActive(false);
			d.defGiftLine = line;

			d.noGiftsAskButton = Action(d, "askfriends").gameObject;
			Close(d);
			return d.gameObject;
		}

		/// <summary>A grid of friend boxes to invite or send a gift to.</summary>
		static GameObject SelectFriendsDialog()
		{
			SelectFriendsDialog d = Root<SelectFriendsDialog>("SelectFriendsDialog");
			d.title = Loc(d, "title");
			d.description = Loc(d, "description");
			d.searchTextTitle = Loc(d, "searchTextTitle");
			d.scrollBar = SceneKit.Obj("scrollBar", d.gameObject);
			UIScrollBar bar = d.scrollBar.AddComponent<UIScrollBar>();
			d.friendsListArea = SceneKit.Obj("friendsListArea", d.gameObject);
			d.friendsListArea.AddComponent<UIPanel>();
			d.friendsListArea.AddComponent<UIScrollView>();
			d.grid = Add<UIGrid>(d.friendsListArea.transform, "grid");
			SliderArrowButtonManager up = Add<SliderArrowButtonManager>(d, "topArrow");
			SliderArrowButtonManager down = Add<SliderArrowButtonManager>(d, "bottomArrow");
			up.direction = -1;
			down.direction = 1;
			up.scrollBar = down.scrollBar = bar;
			d.topArrow = up.gameObject;
			d.bottomArrow = down.gameObject;

			// Box templates stay outside the grid: CleanFriendsList destroys every box in it.
			d.defFriendBox = FriendBox(d, "FriendBox");
			d.fakeFriendBox = FriendBox(d, "FakeFriendBox");
			Action(d, "Send");
			Action(d, "StartSearch");
			Close(d);
			return d.gameObject;
		}

		static FriendBoxManager FriendBox(Component parent, string name)
		{
			FriendBoxManager box = Add<FriendBoxManager>(parent, name);
			box.avatar = Avatar(box, "avatar");
			box.gameObject.SetActive(false);
			return box;
		}

		/// <summary>Four pages of eight trophy holders, paged by the arrows or a drag.</summary>
		static GameObject TrophiesDialog()
		{
			TrophiesDialog d = Root<TrophiesDialog>("TrophiesDialog");
			d.mainBack = Add<UISprite>(d, "mainBack");
			WithCollider(d.mainBack).gameObject.AddComponent<TrophiesBackSliderManager>().trophiesDialog = d;
			d.leftArrow = Add<TrophiesArrowManager>(d, "leftArrow");
			d.leftArrow.direction = -1;
			d.rightArrow = Add<TrophiesArrowManager>(d, "rightArrow");
			d.rightArrow.direction = 1;
			d.leftArrow.dialog = d.rightArrow.dialog = d;
			d.closeButton = Action(d, "close").gameObject;
			d.holders = new TrophiesHolder[8];
			for(int i = 0; i < d.holders.Length; i++)
			{
				TrophiesHolder h = WithCollider(Add<TrophiesHolder>(d, "holder" + (i + 1)));
				h.trophiesDialog = d;
				h.backgroundDescription = Loc(h, "backgroundDescription");
				d.holders[i] = h;
			}
			d.tooltip = Tooltip(d);
			return d.gameObject;
		}
	}
}
