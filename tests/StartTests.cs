using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void GuestReachesTheMapWithTheServersValuesAndOpensALevel()
	{
		using(GameSession game = new GameSession())
		{
			Assert.True(game.IsOpen("GametypeDialog"));
			game.StartAsGuest();

			Assert.Equal("500", game.Find("UI Root/TopPanel/Coins/label").GetComponent<UILabel>().text);
			Assert.Equal("5", game.Find("UI Root/TopPanel/Lives/counter").GetComponent<UILabel>().text);
			game.Type("click MapScene/Map/Levels/Area1/Levelicon(Clone)");
			Assert.True(game.IsOpen("LevelDialogPhone"));
		}
	}

	[Fact]
	public void WithTheServerDownTheGameSaysSoAndTriesAgain()
	{
		using(GameSession game = new GameSession(false))
		{
			game.Type("click guest", "click flag_en");
			game.RunUntil(() => game.IsOpen("ConnectionProblemDialog"));
			Assert.Equal("StartScene", Application.loadedLevelName);
			game.server.Start(game.port);
			game.Type("click ConnectionProblemDialog(Clone)/retry");
			game.RunUntil(() => Application.loadedLevelName == "MapScene" && GameController.Instance.mapBackground != null);
			Assert.Equal(500, UserController.Instance.Coins);
		}
	}
}
