using System;
using UnityEngine;
using Xunit;

public class SocialTests
{
	[Fact]
	public void Explore()
	{
		using(GameSession game = new GameSession())
		{
			game.Type("click facebook");
			game.RunUntil(() => Application.loadedLevelName == "MapScene" && GameController.Instance.mapBackground != null);
			UserController.Instance.maxLevel = 6;
			GameController.Instance.LoadLevel("MapScene");
			game.RunUntil(() => Application.loadedLevelName == "MapScene" && game.Find("MapScene/Map/Levels/Area1/Levelicon(Clone)#6") != null);
			game.Type("wait 3", "click DailyBonusDialog(Clone)/take", "wait 2", "click MapScene/Map/Levels/Area1/Levelicon(Clone)#1", "wait 2", "show", "click UI Root/TopPanel/Gifts", "click receivedTab", "wait 2", "show");
		}
	}
}
