using System;
using System.Collections.Generic;
using Example;
using UnityEngine;
using Xunit;

public class SocialTests
{
	const string Map = "MapScene/Map/Levels/Area1/Levelicon(Clone)";

	static void LogInWithFacebook(GameSession game)
	{
		game.Type("click facebook");
		game.RunUntil(() => Application.loadedLevelName == "MapScene" && GameController.Instance.mapBackground != null);
		game.Type("wait 2");
	}

	[Fact]
	public void FacebookButtonOnTheMapTurnsAGuestIntoAFacebookPlayer()
	{
		using(GameSession game = new GameSession())
		{
			game.StartAsGuest();
			Assert.False(UserController.Instance.isFB);

			game.Type("click UI Root/TopPanel/Facebook");
			game.RunUntil(() => Application.loadedLevelName == "MapScene" && GameController.Instance.friends.ContainsKey("100002"));

			Assert.True(UserController.Instance.isFB);
			Assert.Equal(1, PlayerPrefs.GetInt("isFB"));
			Assert.False(game.Find("UI Root/TopPanel/Facebook").activeSelf);
		}
	}

	[Fact]
	public void FriendsShowInTheLevelDialogAndOnTheMap()
	{
		// Four friends above the player fill all lines but the last, which is the player's.
		Environment.SetEnvironmentVariable("GAME_facebookFriends", "100002:Anna Friend,100003:Bob Friend,100004:Cleo Friend,100005:Dan Friend");
		string below = "{\"maxLevel\": 1, \"stars\": 1, \"scores\": [1200]}";
		try
		{
			using(GameSession game = GameSession.WithServerData("friends.100004", below, "friends.100005", below.Replace("1200", "1000")))
				FriendsShow(game);
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_facebookFriends", null);
		}
	}

	static void FriendsShow(GameSession game)
	{
		LogInWithFacebook(game);
		Assert.True(UserController.Instance.isFB);
		Assert.Equal(1, PlayerPrefs.GetInt("isFB"));
		Assert.Equal("100001", UserController.Instance.fbID);
		Assert.False(game.Find("UI Root/TopPanel/Facebook").activeSelf);
		game.Type("click " + Map);
		string lines = "UI Root/DialogsPanel/LevelDialogPhone(Clone)/topPlayersPanel/";
		game.RunUntil(() => game.Text(lines + "Player5/score") == "0");
		Assert.Equal("Anna", game.Text(lines + "Player1/nameText"));
		Assert.Equal("1 500", game.Text(lines + "Player1/score"));
		Assert.Equal("Cleo", game.Text(lines + "Player2/nameText"));
		Assert.Equal("Bob", game.Text(lines + "Player4/nameText"));
		Assert.Equal("Player", game.Text(lines + "Player5/nameText"));
		Assert.NotNull(DialogsController.Instance.GetOpenedDialogObject("LevelDialogPhone"));

		// Further on, the friends' avatars sit by the levels they reached and the player's by level 6.
		UserController.Instance.maxLevel = 6;
		GameController.Instance.LoadLevel("MapScene");
		game.RunUntil(() => Application.loadedLevelName == "MapScene" && game.Find(Map + "#6") != null);
		game.Type("wait 2");
		// The friends' pictures come from the server; the player's own is Facebook's, not reached here.
		Assert.Equal("100002 100003", Avatars(game, true));
		string all = Avatars(game, false);
		int slices = Slices(game);

		// Laid out again, the map has its slices, icons and avatars once each.
		GameController.Instance.mapBackground.UpdateMap();
		game.Type("wait 3");
		Assert.Equal(all, Avatars(game, false));
		Assert.Equal("100002 100003", Avatars(game, true));
		Assert.Equal(slices, Slices(game));
	}

	static int Slices(GameSession game)
	{
		int slices = 0;
		foreach(UITexture t in game.Find("MapScene/Map").GetComponentsInChildren<UITexture>(true)) if(t.name.StartsWith("Background")) slices++;
		return slices;
	}

	/// <summary>The friends' ids of the avatars on the map, with their picture in or all of them.</summary>
	static string Avatars(GameSession game, bool withPicture)
	{
		List<string> shown = new List<string>();
		foreach(Transform t in game.Find("MapScene/Map").transform)
		{
			LeveliconFriendManager avatar = t.GetComponent<LeveliconFriendManager>();
			if(avatar != null && t.gameObject.activeInHierarchy && (avatar.avatar.enabled || !withPicture)) shown.Add(avatar.friendData.fid);
		}
		shown.Sort();
		return string.Join(" ", shown);
	}

	[Fact]
	public void AcceptingALivesGiftAddsALifeAndRemovesTheGift()
	{
		FacebookSdk.requests.Clear();
		using(GameSession game = GameSession.WithServerData("start.lives", 4))
		{
			LogInWithFacebook(game);
			game.Type("click UI Root/TopPanel/Gifts", "click receivedTab", "wait 2");
			Assert.Equal("gift_extra_lives_icon", game.Find("GiftLine(Clone)#1/giftSprite").GetComponent<UISprite>().spriteName);
			game.Type("click GiftLine(Clone)#1/button");
			game.RunUntil(() => UserController.Instance.lives == 5);
			Assert.Equal("5", game.Text("UI Root/TopPanel/Lives/counter"));
			Assert.DoesNotContain(GiftsController.Instance.gifts, g => g.name == "lives");
			Assert.Equal("1", game.Text("UI Root/TopPanel/Gifts/num"));
			// After the tab switch the dialog still closes.
			game.Type("click GiftsDialog(Clone)/Close");
			Assert.False(game.IsOpen("GiftsDialog"));
		}
	}

	[Fact]
	public void SendingAGiftToFriendsRecordsItAndStartsItsCooldown()
	{
		FacebookSdk.requests.Clear();
		using(GameSession game = new GameSession())
		{
			LogInWithFacebook(game);
			for(int i = 0; i < 2; i++)
			{
				game.Type("click UI Root/TopPanel/Gifts", "click gift0/send", "wait 2");
				Assert.True(game.IsOpen("SelectFriendsDialog"));
				game.Type("click SelectFriendsDialog(Clone)/Send");
			}

			foreach(string fid in new string[] { "100002", "100003" })
			{
				// Sent once: the second send waits for the cooldown.
				FacebookAppRequest gift = Assert.Single(FacebookSdk.requests[fid]);
				Assert.Equal("100001", gift.fromId);
				Assert.Equal("addmoves", gift.data);
				Assert.True(GiftsController.Instance.giftsTimer[fid + "_addmoves"] > GameController.Instance.GetTime());
			}

			// A search typed letter by letter lists the friends of its last text alone.
			game.Type("click UI Root/TopPanel/Gifts", "click gift0/send", "click SelectFriendsDialog(Clone)/StartSearch");
			TouchScreenKeyboard.lastOpened.text = "A";
			Program.Frames(0);
			TouchScreenKeyboard.lastOpened.text = "B";
			game.Type("wait 2");
			List<string> listed = new List<string>();
			FriendBoxManager[] boxes = game.Find("SelectFriendsDialog(Clone)").GetComponent<SelectFriendsDialog>().grid.GetComponentsInChildren<FriendBoxManager>();
			foreach(FriendBoxManager box in boxes) if(box.friendData != null) listed.Add(box.friendData.fid);
			Assert.Equal(new string[] { "100003" }, listed.ToArray());
			Assert.Equal(8, boxes.Length);
		}
	}
}
