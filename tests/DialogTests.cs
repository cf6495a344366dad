using System.IO;
using UnityEngine;
using Xunit;

public class DialogTests
{
	/// <summary>Clicks the opener, checks the dialog opened, clicks the closer, checks it closed.</summary>
	static void OpenAndClose(GameSession game, string opener, string dialog, string closer)
	{
		game.Type("click " + opener);
		Assert.True(game.IsOpen(dialog), dialog);
		game.Type("click " + dialog + "(Clone)/" + closer);
		Assert.False(game.IsOpen(dialog), dialog);
	}

	/// <summary>Plays the level of the open level dialog.</summary>
	static void Play(GameSession game)
	{
		game.Type("click LevelDialogPhone(Clone)/Play");
		game.RunUntil(() => Application.loadedLevelName == "LevelScene" && GameLevelController.Instance != null && GameLevelController.Instance.inited && JewelsController.Instance.allowPlayerSwap);
	}

	/// <summary>Opens a level from the map as if the player had reached it.</summary>
	static void PlayLevel(GameSession game, int level)
	{
		UserController.Instance.maxLevel = level;
		GameController.Instance.LoadLevel("MapScene");
		string icon = "MapScene/Map/Levels/Area1/Levelicon(Clone)#" + level;
		game.RunUntil(() => Application.loadedLevelName == "MapScene" && game.Find(icon) != null);
		game.Type("click " + icon);
		Play(game);
	}

	/// <summary>A session whose player starts at maxLevel and whose steal booster works from level 1.</summary>
	static GameSession StealSession(int maxLevel)
	{
		return GameSession.WithServerData("start.maxLevel", maxLevel, "boosters.steal.level", 1);
	}

	/// <summary>The click on the amulet's jewel in the level being played.</summary>
	static string ClickAmulet()
	{
		LevelMap map = JewelsController.Instance.levelMap;
		return "click LevelScene/Board/PlayArea/Jewel" + map.GetFieldById(map.GetFieldIdWithAmulet()).JewelId();
	}

	static void BackOnMap(GameSession game)
	{
		game.RunUntil(() => Application.loadedLevelName == "MapScene" && game.IsOpen("LevelDialogPhone"));
	}

	/// <summary>Plays the open level dialog's level and wins it at once by stealing the amulet.</summary>
	static void WinWithSteal(GameSession game)
	{
		Play(game);
		game.Type("wait 2", "click LevelScene/Boosters/OnDemandBoosters/steal", ClickAmulet());
		BackOnMap(game);
	}

	[Fact]
	public void MapButtonsOpenTheirDialogsWithTheirValuesAndCloseThem()
	{
		using(GameSession game = new GameSession())
		{
			game.StartAsGuest();
			game.Type("click UI Root/TopPanel/Coins");
			Assert.Equal("250", game.Text("BuyCoinsDialog(Clone)/coins2/value"));
			game.Type("click BuyCoinsDialog(Clone)/Close");
			Assert.False(game.IsOpen("BuyCoinsDialog"));

			// At full lives the refill pack is greyed and takes no touch; another pack goes to the
			// store, which never pays: the error message closes with ok and the coins stay.
			game.Type("click UI Root/TopPanel/LivesPlus");
			Assert.Equal("$0.99", game.Text("BuyLivesDialog(Clone)/lives14/price"));
			game.Type("click BuyLivesDialog(Clone)/lives14", "wait 1");
			Assert.True(game.IsOpen("BuyLivesDialog"));
			Assert.False(game.IsOpen("SimpleMessageDialog"));
			game.Type("click BuyLivesDialog(Clone)/lives13", "wait 1");
			Assert.False(game.IsOpen("BuyLivesDialog"));
			Assert.Equal("payment_error_title", game.Text("SimpleMessageDialog(Clone)/title"));
			game.Type("click SimpleMessageDialog(Clone)/ok");
			Assert.False(game.IsOpen("SimpleMessageDialog"));
			Assert.Equal(500, UserController.Instance.Coins);
			Assert.Equal("500", game.Text("UI Root/TopPanel/Coins/label"));

			game.Type("click MapScene/Map/Levels/Area1/Levelicon(Clone)");
			Assert.Equal("Level 1", game.Text("LevelDialogPhone(Clone)/title"));
			game.Type("click LevelDialogPhone(Clone)/Close");
			Assert.False(game.IsOpen("LevelDialogPhone"));
			OpenAndClose(game, "UI Root/TopPanel/Gifts", "FBloginDialog", "Close");
			// The settings open on the volumes set, and the bars move them from there.
			game.Type("click UI Root/TopPanel/Settings");
			Assert.Equal("100%", game.Text("SettingsDialog(Clone)/musicVol"));
			game.Type("drag SettingsDialog(Clone)/scrollBarMusic -60 0", "drag SettingsDialog(Clone)/scrollBarSound -30 0", "click SettingsDialog(Clone)/Close", "click UI Root/TopPanel/Settings");
			Assert.Equal("40%", game.Text("SettingsDialog(Clone)/musicVol"));
			Assert.Equal(0.7f, PlayerPrefs.GetFloat("soundVol"), 3);
			game.Type("click SettingsDialog(Clone)/Close");
			Assert.False(game.IsOpen("SettingsDialog"));
			game.Type("click UI Root/TopPanel/Cash");
			Assert.Equal("$0.99", game.Text("BuyExtraDialog(Clone)/box0/price"));
			// The box picked is the pack that goes to the store.
			game.Type("click BuyExtraDialog(Clone)/box4", "click BuyExtraDialog(Clone)/Buy", "wait 1");
			Assert.False(game.IsOpen("BuyExtraDialog"));
			Assert.Contains("[Log] [GoogleIAB] purchase of com.norsalin.crystalisland.cash16 refused: " + GoogleIAB.Unpaid, Debug.lastLines);
			game.Type("click SimpleMessageDialog(Clone)/ok");
			Assert.Equal("MapScene", Application.loadedLevelName);
		}
	}

	[Fact]
	public void ADialogRefusedWhileAnotherIsOpenShowsAfterItCloses()
	{
		using(GameSession game = new GameSession())
		{
			game.StartAsGuest();
			// A guest's invite button asks for the Facebook login over the open level dialog.
			game.Type("click MapScene/Map/Levels/Area1/Levelicon(Clone)", "click LevelDialogPhone(Clone)/fbButton");
			Assert.False(game.IsOpen("FBloginDialog"));
			game.Type("click LevelDialogPhone(Clone)/Close");
			game.RunUntil(() => game.IsOpen("FBloginDialog"));
			game.Type("click FBloginDialog(Clone)/facebook");
			game.RunUntil(() => UserController.Instance.isFB && Application.loadedLevelName == "MapScene" && GameController.Instance.mapBackground != null);

			// Signed in, the gifts button opens the gifts and a gift's send button the friends' list.
			game.Type("wait 2", "click UI Root/TopPanel/Gifts", "click GiftsDialog(Clone)/gift0/send");
			Assert.False(game.IsOpen("GiftsDialog"));
			Assert.True(game.IsOpen("SelectFriendsDialog"));
			game.Type("click SelectFriendsDialog(Clone)/Close");
			Assert.Equal(0, DialogsController.Instance.OpenedDialogs);
		}
	}

	[Fact]
	public void AnInLevelBoosterWithoutCoinsLeadsToNeedCoinsAndBuyCoinsAndBack()
	{
		using(GameSession game = GameSession.WithServerData("start.boosters.steal", 0))
		{
			game.StartAsGuest();
			PlayLevel(game, 12);
			UserController.Instance.Coins = 50;
			game.Type("wait 2", "click LevelScene/Boosters/OnDemandBoosters/steal");
			Assert.True(game.IsOpen("BuyBoosterDialog"));
			Assert.Equal("100", game.Find("BuyBoosterDialog(Clone)").GetComponent<BuyBoosterDialog>().priceText.text);
			game.Type("click BuyBoosterDialog(Clone)/purchase");
			Assert.True(game.IsOpen("NeedCoinsDialog"));
			game.Type("click NeedCoinsDialog(Clone)/buy");
			Assert.False(game.IsOpen("NeedCoinsDialog"));
			game.Type("click BuyCoinsDialog(Clone)/Close", "click BuyBoosterDialog(Clone)/cancel");
			Assert.Equal(0, DialogsController.Instance.OpenedDialogs);
			Assert.Equal(50, UserController.Instance.Coins);
		}
	}

	[Fact]
	public void AnOwnedThenABoughtStealWinAndTheirPointsAddUpOnTheMap()
	{
		using(GameSession game = StealSession(2))
		{
			game.StartAsGuest();
			// The steal the player starts with wins level 2, and the server counts it used. The
			// moves left outnumber the pieces the finish shoots at.
			GameController.Instance.levels[2].moves = 500;
			game.Type("click MapScene/Map/Levels/Area1/Levelicon(Clone)#2");
			WinWithSteal(game);
			Assert.Equal(0, GameController.Instance.boosters["steal"].userCount);
			game.Type("wait 2");
			int total = game.Find("LevelDialogPhone(Clone)").GetComponent<LevelDialog>().points;
			Assert.Equal(total.ToString(), game.Text("UI Root/TopPanel/Score/label"));
			// Level 3 is open now, so the day's bonus follows the result.
			game.Type("click LevelDialogPhone(Clone)/Close");
			game.RunUntil(() => game.IsOpen("DailyBonusDialog"));
			game.Type("click DailyBonusDialog(Clone)/take", "wait 1");

			// With none left, one is bought in the level: the top panel's coins fall with it.
			int coins = UserController.Instance.Coins;
			game.Type("click MapScene/Map/Levels/Area1/Levelicon(Clone)#2");
			Play(game);
			game.Type("wait 2", "click LevelScene/Boosters/OnDemandBoosters/steal", "click BuyBoosterDialog(Clone)/purchase", "wait 1");
			Assert.Equal((coins - 100).ToString(), game.Text("UI Root/TopPanel/Coins/label"));
			game.Type(ClickAmulet());
			BackOnMap(game);
			game.Type("wait 2");
			total += game.Find("LevelDialogPhone(Clone)").GetComponent<LevelDialog>().points;
			Assert.Equal(total.ToString(), game.Text("UI Root/TopPanel/Score/label"));

			// Raised again while its count runs, the score ends at its own size.
			Transform score = game.Find("UI Root/TopPanel/Score/label").transform;
			Vector3 size = score.localScale;
			GameController.Instance.scores += 50;
			game.Type("wait 0.3");
			GameController.Instance.scores += 50;
			game.Type("wait 2");
			Assert.Equal((total + 100).ToString(), game.Text("UI Root/TopPanel/Score/label"));
			Assert.Equal(size, score.localScale);
		}
	}

	[Fact]
	public void InLevelBoostersWaitWhileOneIsOnAndComeBackAfterARefusedBuy()
	{
		using(GameSession game = GameSession.WithServerData("start.coins", 50, "start.boosters.bomb", 1, "boosters.bomb.level", 1, "boosters.swap.level", 1, "boosters.steal.level", 1))
		{
			game.StartAsGuest();
			PlayLevel(game, 2);
			// The first tap offers the swap; after that a tap buys it at once. The balance shown is
			// ahead of the server's, which refuses: its balance comes back and the icon takes taps.
			game.Type("wait 2", "click LevelScene/Boosters/OnDemandBoosters/swap", "click BuyBoosterDialog(Clone)/cancel", "wait 1");
			UserController.Instance.Coins = 500;
			game.Type("click LevelScene/Boosters/OnDemandBoosters/swap", "wait 1");
			Assert.False(game.IsOpen("BuyBoosterDialog"));
			Assert.Equal(50, UserController.Instance.Coins);
			game.Type("click LevelScene/Boosters/OnDemandBoosters/swap");
			Assert.True(game.IsOpen("BuyBoosterDialog"));
			game.Type("click BuyBoosterDialog(Clone)/cancel");

			// While the steal waits for its amulet, the bomb the player owns is not spent.
			game.Type("click LevelScene/Boosters/OnDemandBoosters/steal", "click LevelScene/Boosters/OnDemandBoosters/bomb");
			Assert.True(JewelsController.Instance.boosterStealMode);
			Assert.Equal(1, GameController.Instance.boosters["bomb"].userCount);
		}
	}

	[Fact]
	public void APreLevelBoosterIsPaidAfterATutorialLevelAndItsColourBoxLeavesPlainPieces()
	{
		using(GameSession game = GameSession.WithServerData("start.maxLevel", 9))
		{
			game.StartAsGuestTakingTheDailyBonus();
			int coins = UserController.Instance.Coins;
			// Level 8's dialog gives its boosters free; level 9's, the same dialog, charges them.
			game.Type("click MapScene/Map/Levels/Area1/Levelicon(Clone)#8", "wait 1", "click LevelDialogPhone(Clone)/Close", "wait 1");
			game.Type("click MapScene/Map/Levels/Area1/Levelicon(Clone)#9", "click LevelDialogPhone(Clone)/boosterHolder2/colorboxBooster");
			Play(game);
			game.RunUntil(() => UserController.Instance.Coins == coins - 150);

			// The colour box swapped with a piece takes that colour away; the pieces that refill
			// the board show no lightning.
			LevelMap map = JewelsController.Instance.levelMap;
			Field box = null;
			game.RunUntil(() => (box = map.fields.Find(f => f.JewelId() >= 0 && map.GetJewelById(f.JewelId()).jewelType == JewelTypes.colorbox)) != null);
			Field next = map.GetFieldByCoordinates(box.x + 1, box.y) ?? map.GetFieldByCoordinates(box.x - 1, box.y);
			game.Type("drag LevelScene/Board/PlayArea/Jewel" + box.JewelId() + " " + (next.x > box.x ? 80 : -80) + " 0");
			game.RunUntil(() => JewelsController.Instance.allowPlayerSwap && !JewelsController.Instance.inReposition);
			Assert.DoesNotContain(map.jewels.Values, j => j.jewelType == JewelTypes.colorbox);
			foreach(JewelManager piece in game.Find("LevelScene/Board/PlayArea").GetComponentsInChildren<JewelManager>()) Assert.False(piece.spriteOver2.enabled);
		}
	}

	[Fact]
	public void ClosingTheFirstWinOfLevel9ShowsTheUnlockedBoosterAfterIt()
	{
		using(GameSession game = StealSession(9))
		{
			game.StartAsGuestTakingTheDailyBonus();
			game.Type("click MapScene/Map/Levels/Area1/Levelicon(Clone)#9");
			WinWithSteal(game);
			game.Type("wait 1", "click LevelDialogPhone(Clone)/Close");
			game.RunUntil(() => game.IsOpen("UnlockedItemDialog"));
			Assert.Equal("ingame_steal", game.Find("UnlockedItemDialog(Clone)").GetComponent<UnlockedItemDialog>().guiItemSprite.spriteName);
			game.Type("click UnlockedItemDialog(Clone)/Close");
			Assert.Equal(0, DialogsController.Instance.OpenedDialogs);
		}
	}

	[Fact]
	public void BeatingAFriendsScoreShowsThePassedFriendAfterTheResult()
	{
		using(GameSession game = StealSession(1))
		{
			game.Type("click facebook");
			game.RunUntil(() => UserController.Instance.isFB && Application.loadedLevelName == "MapScene" && GameController.Instance.mapBackground != null);
			game.Type("wait 2", "click MapScene/Map/Levels/Area1/Levelicon(Clone)");
			WinWithSteal(game);
			Assert.False(game.IsOpen("PassFriendDialog"));
			game.Type("wait 1", "click LevelDialogPhone(Clone)/Close");
			game.RunUntil(() => game.IsOpen("PassFriendDialog"));
			game.Type("wait 1");
			// Anna's 1500 is the best score the player's 2500 passed on level 1.
			Assert.Equal("Anna", game.Text("PassFriendDialog(Clone)/name2"));
			Assert.Equal("1500", game.Text("PassFriendDialog(Clone)/scores2"));
			game.Type("click PassFriendDialog(Clone)/Close");
			Assert.Equal(0, DialogsController.Instance.OpenedDialogs);
		}
	}

	[Fact]
	public void DraggingTheMapOntoSlicesNotYetDownloadedShowsMapLoading()
	{
		using(GameSession game = new GameSession())
		{
			game.StartAsGuest();
			// As if the slices had not been downloaded yet.
			foreach(string f in Directory.GetFiles(Path.Combine(Application.persistentDataPath, "MapBackgrounds"), "*", SearchOption.AllDirectories)) File.Delete(f);
			game.Type("drag MapScene/Map -3000 0");
			Assert.True(game.IsOpen("MapLoadingDialog"));
			// Each missing slice asked for it: the second request waited in the queue.
			game.Type("click MapLoadingDialog(Clone)/Close", "wait 1");
			Assert.True(game.IsOpen("MapLoadingDialog"));
			game.Type("click MapLoadingDialog(Clone)/Close", "wait 1");
			Assert.False(game.IsOpen("MapLoadingDialog"));
		}
	}
}
