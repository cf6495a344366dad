using System.Collections.Generic;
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
		using(GameSession game = new GameSession())
		{
			LogInWithFacebook(game);
			Assert.True(UserController.Instance.isFB);
			Assert.Equal(1, PlayerPrefs.GetInt("isFB"));
			Assert.Equal("100001", UserController.Instance.fbID);
			Assert.False(game.Find("UI Root/TopPanel/Facebook").activeSelf);
			game.Type("click " + Map);
			string lines = "UI Root/DialogsPanel/LevelDialogPhone(Clone)/topPlayersPanel/";
			game.RunUntil(() => game.Text(lines + "Player3/score") == "0");
			Assert.Equal("Anna", game.Text(lines + "Player1/nameText"));
			Assert.Equal("1 500", game.Text(lines + "Player1/score"));
			Assert.Equal("Bob", game.Text(lines + "Player2/nameText"));
			Assert.Equal("Player", game.Text(lines + "Player3/nameText"));

			// Further on, the friends' avatars sit by the levels they reached and the player's by level 6.
			UserController.Instance.maxLevel = 6;
			GameController.Instance.LoadLevel("MapScene");
			game.RunUntil(() => Application.loadedLevelName == "MapScene" && game.Find(Map + "#6") != null);
			game.Type("wait 2");
			// The friends' pictures come from the server; the player's own is Facebook's, not reached here.
			List<string> shown = new List<string>();
			foreach(Transform t in game.Find("MapScene/Map").transform)
			{
				LeveliconFriendManager avatar = t.GetComponent<LeveliconFriendManager>();
				if(avatar != null && t.gameObject.activeInHierarchy && avatar.avatar.enabled) shown.Add(avatar.friendData.fid);
			}
			shown.Sort();
			Assert.Equal(new string[] { "100002", "100003" }, shown.ToArray());
		}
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
		}
	}
}
