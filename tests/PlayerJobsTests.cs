using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class PlayerJobsTests
{
	/// <summary>A session whose server reads gamedata.json with the given changes ("section.key", value).</summary>
	static GameSession WithServerData(params object[] changes)
	{
		string dir = AppContext.BaseDirectory;
		while(!File.Exists(Path.Combine(dir, "stubs", "GameServer", "gamedata.json"))) dir = Path.GetDirectoryName(dir);
		JsonNode data = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "stubs", "GameServer", "gamedata.json")));
		for(int i = 0; i < changes.Length; i += 2)
		{
			string[] key = ((string)changes[i]).Split('.');
			data[key[0]][key[1]] = (int)changes[i + 1];
		}
		string path = Path.Combine(Path.GetTempPath(), "gamedata-" + Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(path, data.ToJsonString());
		Environment.SetEnvironmentVariable("GAME_serverData", path);
		// The language a former session chose stays in the static Localization; a new player has none.
		Localization.language = null;
		try
		{
			return new GameSession();
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_serverData", null);
		}
	}

	static string Text(GameSession game, string path)
	{
		return game.Find(path).GetComponent<UILabel>().text;
	}

	static void PlayLevel1(GameSession game)
	{
		game.Type("click MapScene/Map/Levels/Area1/Levelicon(Clone)", "click LevelDialogPhone(Clone)/play");
		game.RunUntil(() => Application.loadedLevelName == "LevelScene" && GameLevelController.Instance != null && GameLevelController.Instance.inited);
	}

	[Fact]
	public void PlayingUsesALifeAndTheTimerRefillsIt()
	{
		using(GameSession game = WithServerData("config.free_life_time", 3))
		{
			game.StartAsGuest();
			Assert.Equal("5", Text(game, "UI Root/TopPanel/Lives/counter"));
			PlayLevel1(game);
			game.RunUntil(() => UserController.Instance.lives == 4);
			game.RunUntil(() => UserController.Instance.lives == 5 && Text(game, "UI Root/TopPanel/Lives/counter") == "5", 60f);
		}
	}

	[Fact]
	public void WithNoLivesTheLevelDialogOffersLives()
	{
		using(GameSession game = WithServerData("start.lives", 0))
		{
			game.StartAsGuest();
			Assert.Equal("0", Text(game, "UI Root/TopPanel/Lives/counter"));
			Assert.Contains(":", Text(game, "UI Root/TopPanel/Lives/timerCounterText"));
			game.Type("click MapScene/Map/Levels/Area1/Levelicon(Clone)", "click LevelDialogPhone(Clone)/play");
			Assert.True(game.IsOpen("BuyLivesDialog"));
			Assert.Equal("MapScene", Application.loadedLevelName);
		}
	}

	[Fact]
	public void SoundAndMusicButtonsSwitchAndAreKept()
	{
		using(GameSession game = WithServerData())
		{
			game.StartAsGuest();
			PlayLevel1(game);
			AudioSource music = GameController.Instance.currentMusic.musicSource;
			game.RunUntil(() => music.isPlaying);
			game.Type("click SettingsButton", "click ButtonMusic", "click ButtonSound");
			Assert.False(music.isPlaying);
			Assert.Equal(0, PlayerPrefs.GetInt("music"));
			Assert.Equal(0, GameController.Instance.sound);
			PlayerPrefs.Reload();
			Assert.Equal(0, PlayerPrefs.GetInt("sound"));
			game.Type("click ButtonMusic");
			Assert.True(music.isPlaying);
			Assert.Equal(1, PlayerPrefs.GetInt("music"));
		}
	}

	[Fact]
	public void LanguagePanelChangesTheLanguage()
	{
		using(GameSession game = WithServerData())
		{
			game.StartAsGuest();
			PlayLevel1(game);
			game.Type("click SettingsButton", "click ButtonLanguage");
			Assert.True(game.IsOpen("SettingsDialogNew"));
			game.Type("click flag_de");
			Assert.Equal("de", Localization.language);
			Assert.False(game.IsOpen("SettingsDialogNew"));
			Assert.Equal("de", PlayerPrefs.GetString("language"));
		}
	}

	[Fact]
	public void ContactRateLikeAndMoreGamesReachTheirStandIns()
	{
		using(GameSession game = WithServerData())
		{
			game.StartAsGuest();
			game.Type("click ButtonRate", "click ButtonLike");
			Assert.True(EtceteraAndroid.reviewAsked);
			Assert.Equal("http://www.facebook.com/" + Config.FACEBOOK_PAGE_ID, Application.lastOpenedURL);
			PlayLevel1(game);
			game.Type("click SettingsButton", "click ButtonContactUs");
			Assert.Equal(Config.SUPPORT_EMAIL, EtceteraAndroid.lastEmailTo);
			Assert.Contains("Guest (" + UserController.Instance.mobileID + ")", EtceteraAndroid.lastEmailSubject);
		}
	}

	[Fact]
	public void MoreGamesLoadsThePromo()
	{
		using(GameSession game = WithServerData())
		{
			game.StartAsGuest();
			game.Type("click ButtonMoreGames");
			game.RunUntil(() => Application.loadedLevelName == "Promo");
		}
	}
}
public class DbgTwo
{
	[Fact]
	public void Two()
	{
		using(GameSession g = new GameSession()) { g.StartAsGuest(); }
		Localization.language = null;
		using(GameSession g = new GameSession()) { g.Type("click guest", "click flag_en", "wait 5", "show"); }
	}
}
