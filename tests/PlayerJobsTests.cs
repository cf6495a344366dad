using System.IO;
using UnityEngine;
using Xunit;

public class PlayerJobsTests
{
	static void PlayLevel1(GameSession game)
	{
		game.Type("click MapScene/Map/Levels/Area1/Levelicon(Clone)", "click LevelDialogPhone(Clone)/Play");
		game.RunUntil(() => Application.loadedLevelName == "LevelScene" && GameLevelController.Instance != null && GameLevelController.Instance.inited);
	}

	[Fact]
	public void PlayingUsesALifeAndTheTimerRefillsIt()
	{
		using(GameSession game = GameSession.WithServerData("config.free_life_time", 3))
		{
			game.StartAsGuest();
			Assert.Equal("5", game.Text("UI Root/TopPanel/Lives/counter"));
			PlayLevel1(game);
			game.RunUntil(() => UserController.Instance.lives == 4);
			game.RunUntil(() => UserController.Instance.lives == 5 && game.Text("UI Root/TopPanel/Lives/counter") == "5", 60f);
		}
	}

	[Fact]
	public void WithNoLivesTheLevelDialogOffersLives()
	{
		using(GameSession game = GameSession.WithServerData("start.lives", 0))
		{
			game.StartAsGuest();
			Assert.Equal("0", game.Text("UI Root/TopPanel/Lives/counter"));
			Assert.Contains(":", game.Text("UI Root/TopPanel/Lives/timerCounterText"));
			game.Type("click MapScene/Map/Levels/Area1/Levelicon(Clone)", "click LevelDialogPhone(Clone)/Play");
			Assert.True(game.IsOpen("BuyLivesDialog"));
			Assert.Equal("MapScene", Application.loadedLevelName);
		}
	}

	[Fact]
	public void SettingsWheelSwitchesSoundMusicAndLanguageAndMailsUs()
	{
		using(GameSession game = GameSession.WithServerData())
		{
			game.StartAsGuest();
			PlayLevel1(game);
			AudioSource music = GameController.Instance.currentMusic.musicSource;
			game.RunUntil(() => music.isPlaying);
			game.Type("click SettingsButton", "click ButtonMusic", "click ButtonSound");
			Assert.False(music.isPlaying);
			Assert.Equal(0, GameController.Instance.sound);
			PlayerPrefs.Reload();
			Assert.Equal(0, PlayerPrefs.GetInt("music"));
			Assert.Equal(0, PlayerPrefs.GetInt("sound"));
			game.Type("click ButtonMusic");
			Assert.True(music.isPlaying);
			Assert.Equal(1, PlayerPrefs.GetInt("music"));

			game.Type("click ButtonLanguage");
			Assert.True(game.IsOpen("SettingsDialogNew"));
			game.Type("click flag_de");
			Assert.Equal("de", Localization.language);
			Assert.Equal("de", PlayerPrefs.GetString("language"));
			Assert.False(game.IsOpen("SettingsDialogNew"));

			EtceteraAndroid.lastEmailTo = null;
			game.Type("click ButtonContactUs");
			Assert.Equal(Config.SUPPORT_EMAIL, EtceteraAndroid.lastEmailTo);
			Assert.Contains("Guest (" + UserController.Instance.mobileID + ")", EtceteraAndroid.lastEmailSubject);
		}
	}

	[Fact]
	public void MapButtonsAskForAReviewOpenThePageAndLoadThePromo()
	{
		using(GameSession game = GameSession.WithServerData())
		{
			game.StartAsGuest();
			EtceteraAndroid.reviewAsked = false;
			game.Type("click ButtonRate", "click ButtonLike", "click ButtonMoreGames");
			Assert.True(EtceteraAndroid.reviewAsked);
			Assert.Equal("http://www.facebook.com/" + Config.FACEBOOK_PAGE_ID, Application.lastOpenedURL);
			game.RunUntil(() => Application.loadedLevelName == "Promo");
		}
	}

	[Fact]
	public void TrophiesShowWhatTheProgressOpenedAndPage()
	{
		using(GameSession game = GameSession.WithServerData("start.maxLevel", 12))
		{
			game.StartAsGuestTakingTheDailyBonus();
			// A long press shows the button's tooltip instead of the dialog.
			game.Type("hold ButtonTrophies 1");
			Assert.Equal("button_trophies", game.Text("UI Root/Tooltip/text"));
			Assert.False(game.IsOpen("TrophiesDialog"));
			game.Type("click ButtonTrophies");
			Assert.True(game.IsOpen("TrophiesDialog"));
			TrophiesDialog trophies = game.Find("TrophiesDialog(Clone)").GetComponent<TrophiesDialog>();
			Assert.True(trophies.holders[0].icon.enabled);
			Assert.False(trophies.holders[0].backgroundDescription.gameObject.activeSelf);
			Assert.Equal("trophy_2_pre", trophies.holders[1].backgroundDescription.key);
			game.Type("click TrophiesDialog(Clone)/rightArrow");
			Assert.Equal("2/4", trophies.pageCounter.text);
			game.Type("drag TrophiesDialog(Clone)/mainBack -200 0");
			Assert.Equal("3/4", trophies.pageCounter.text);
			game.Type("click TrophiesDialog(Clone)/leftArrow", "click TrophiesDialog(Clone)/close");
			Assert.Equal(2, trophies.currentScreen);
			Assert.False(game.IsOpen("TrophiesDialog"));
		}
	}

	[Fact]
	public void StoryShowsTheDownloadedSlidesAndCloses()
	{
		using(GameSession game = GameSession.WithServerData())
		{
			game.StartAsGuest();
			// As if an earlier download had stopped after the first slide.
			string slides = Path.Combine(Application.persistentDataPath, "story_backgrounds", retinaProAtlasController.realDeviceName);
			Directory.CreateDirectory(slides);
			File.WriteAllBytes(Path.Combine(slides, "story_1.jpg"), new byte[] { 1 });
			game.Type("click ButtonStory");
			StoryManager story = game.Find("MapScene/Story").GetComponent<StoryManager>();
			game.RunUntil(() => story.currentSlide == 1 && story.background.gameObject.activeSelf);
			// The second slide isn't there: the slides are downloaded again and the story starts over.
			game.Type("click MapScene/Story/rightButton");
			game.RunUntil(() => File.Exists(Path.Combine(slides, "story_5.jpg")) && story.currentSlide == 1 && story.background.gameObject.activeSelf);
			Assert.NotNull(story.background.mainTexture);
			game.Type("click MapScene/Story/rightButton", "wait 2");
			Assert.Equal(2, story.currentSlide);
			// A swipe on the picture whose every step is long enough turns a slide on every other
			// step: while a slide is put up, the picture takes no swipe.
			game.Type("click MapScene/Story/leftButton", "wait 2", "drag MapScene/Story/background -800 0", "wait 1");
			Assert.Equal(4, story.currentSlide);
			game.Type("click MapScene/Story/CloseStory");
			Assert.False(story.gameObject.activeSelf);
		}
	}

	[Fact]
	public void DailyBonusShowsPastLevel2AndTakeAddsIt()
	{
		using(GameSession game = GameSession.WithServerData("start.maxLevel", 3))
		{
			game.StartAsGuest();
			game.RunUntil(() => game.IsOpen("DailyBonusDialog"));
			game.Type("click DailyBonusDialog(Clone)/take", "wait 1");
			Assert.False(game.IsOpen("DailyBonusDialog"));
			Assert.Equal("550", game.Text("UI Root/TopPanel/Coins/label"));
			ServerController.Instance.UpdateProfile();
			game.RunUntil(() => game.IsOpen("DailyBonusDialog") == false && UserController.Instance.Coins == 550);
		}
	}

	[Fact]
	public void FreeCoinsOpenWhenTheTimerRunsOutAndAddTheCoins()
	{
		using(GameSession game = GameSession.WithServerData("config.free_coins_timer", 20))
		{
			game.StartAsGuest();
			Assert.False(game.IsOpen("FreeCoinsDialog"));
			game.RunUntil(() => game.IsOpen("FreeCoinsDialog"), 25f);
			game.Type("click FreeCoinsDialog(Clone)/ok", "wait 2");
			Assert.False(game.IsOpen("FreeCoinsDialog"));
			game.RunUntil(() => game.Text("UI Root/TopPanel/Coins/label") == "550");
		}
	}

	[Fact]
	public void DebugButtonsSwitchTheConsoleAndLogOutOfFacebook()
	{
		using(GameSession game = GameSession.WithServerData())
		{
			game.StartAsGuest();
			Console console = game.Find("MapScene").GetComponent<Console>();
			game.Type("click DebugConsoleButton");
			Assert.True(console.enabled);
			Assert.False(console.visible);
			PlayLevel1(game);
			game.Type("click SettingsButton", "click ButtonConsole");
			Assert.Equal(1, PlayerPrefs.GetInt("console_enabled"));
			UserController.Instance.fbID = "100001";
			PlayerPrefs.SetInt("isFB", 1);
			game.Type("click ButtonClose", "click ExitDialog(Clone)/exit");
			game.RunUntil(() => Application.loadedLevelName == "MapScene" && game.Find("DebugFBlogoutButton") != null);
			game.Type("click DebugFBlogoutButton");
			Assert.Equal("", UserController.Instance.fbID);
			Assert.Equal(0, PlayerPrefs.GetInt("isFB"));
		}
	}

	[Fact]
	public void Level1TutorialRunsOnItsCellsAndWinningItStartsTheMapTutorial()
	{
		using(GameSession game = GameSession.WithServerData())
		{
			game.StartAsGuest();
			PlayLevel1(game);
			TutorialPanelManager tutorial = game.Find("LevelScene/Board/TutorialPanel").GetComponent<TutorialPanelManager>();
			game.RunUntil(() => tutorial.tutorial1Boxes.actionStep == "Tutorial1Step2");
			Assert.Equal("tut_lvl1", game.Text("LevelScene/Board/TutorialPanel/GirlPanelPhone/description"));
			Assert.Equal(31, tutorial.tutorial1Boxes.targetField);
			game.Type("wait 1", "drag Tutorial1Boxes -80 0");
			game.RunUntil(() => tutorial.tutorial1Boxes.actionStep == "Tutorial1Step3");
			Assert.Equal(50, tutorial.tutorial1Boxes.targetField);
			Assert.Equal("19", game.Text("LevelScene/LevelPanel/Moves/counter"));
			game.RunUntil(() => JewelsController.Instance.allowPlayerSwap && !JewelsController.Instance.inReposition);
			game.Type("drag Tutorial1Boxes -80 0");
			game.RunUntil(() => tutorial.tutorialCircle.actionStep == "close");
			Assert.Equal("18", game.Text("LevelScene/LevelPanel/Moves/counter"));
			game.Type("click LevelScene/Board/TutorialPanel");
			Assert.Null(game.Find("LevelScene/Board/TutorialPanel"));
			while(Application.loadedLevelName == "LevelScene" && GameLevelController.Instance.keyPartsCollected == 0)
			{
				game.RunUntil(() => Application.loadedLevelName != "LevelScene" || GameLevelController.Instance.keyPartsCollected > 0 || (JewelsController.Instance.allowPlayerSwap && GameLevelController.Instance.touchAllowed && !JewelsController.Instance.inReposition));
				if(Application.loadedLevelName == "LevelScene" && GameLevelController.Instance.keyPartsCollected == 0) game.Type(LevelTests.FindDrag(true, true));
			}
			game.RunUntil(() => Application.loadedLevelName == "MapScene" && game.IsOpen("LevelDialogPhone"), 60f);
			PreLevelTutorialPanelManager mapTutorial = DialogsController.Instance.dialogs.prelevelTutorial;
			game.Type("wait 2", "click LevelDialogPhone(Clone)/Close");
			game.RunUntil(() => mapTutorial.gameObject.activeSelf && mapTutorial.tutorialCircle.actionStep == "Tutorial2mapStep1Action");
			Assert.Equal(2, UserController.Instance.maxLevel);
			// The circle opens level 2; the panel leaves its collider on for the next tutorial's taps.
			game.Type("click UI Root/DialogsPanel/PrelevelTutorial/tutorialCircle");
			Assert.True(game.IsOpen("LevelDialogPhone"));
			Assert.False(mapTutorial.gameObject.activeSelf);
			Assert.True(mapTutorial.GetComponent<BoxCollider>().enabled);
		}
	}
}
