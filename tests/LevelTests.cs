using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
	/// <summary>
	/// Opens a level from the map as if the player had reached it (maxLevel raised on the client),
	/// optionally with fewer moves.
	/// </summary>
	private static void PlayLevel(GameSession game, int level, string icon, int moves = 0)
	{
		game.StartAsGuest();
		UserController.Instance.maxLevel = level;
		if(moves > 0) GameController.Instance.levels[level].moves = moves;
		GameController.Instance.LoadLevel("MapScene");
		game.RunUntil(() => Application.loadedLevelName == "MapScene" && game.Find(icon) != null);
		game.Type("click " + icon, "click LevelDialogPhone(Clone)/Play");
		game.RunUntil(() => Application.loadedLevelName == "LevelScene" && Ready());
	}

	private static bool Ready()
	{
		return JewelsController.Instance != null && JewelsController.Instance.allowPlayerSwap && GameLevelController.Instance.touchAllowed;
	}

	private static string Label(GameSession game, string path)
	{
		return game.Find(path).GetComponent<UILabel>().text;
	}

	/// <summary>The colour at x, y, or 0 for a hole, an amulet or a piece that can't be dragged.</summary>
	private static int Colour(LevelMap map, int x, int y)
	{
		Field f = map.GetFieldByCoordinates(x, y);
		if(f == null || f.JewelId() < 0) return 0;
		Jewel j = map.GetJewelById(f.JewelId(), true);
		if(j == null || j.jewelType != JewelTypes.standart || j.locks > 0 || j.frozen) return 0;
		return j.visualType;
	}

	private static bool InLine(int[,] c, int x, int y, int w, int h)
	{
		int k = c[x, y];
		if(k == 0) return false;
		int a = x, b = x;
		while(a > 0 && c[a - 1, y] == k) a--;
		while(b < w - 1 && c[b + 1, y] == k) b++;
		if(b - a >= 2) return true;
		a = y; b = y;
		while(a > 0 && c[x, a - 1] == k) a--;
		while(b < h - 1 && c[x, b + 1] == k) b++;
		return b - a >= 2;
	}

	/// <summary>
	/// A typed drag of one jewel onto its right or lower neighbour that makes a line or not; low
	/// picks the lowest, preferring a line that takes the cell under the amulet, else the highest.
	/// </summary>
	internal static string FindDrag(bool line, bool low = false)
	{
		LevelMap map = JewelsController.Instance.levelMap;
		int w = map.mapWidth, h = map.mapHeight;
		int[,] c = new int[w, h];
		for(int x = 0; x < w; x++) for(int y = 0; y < h; y++) c[x, y] = Colour(map, x, y);
		Field amulet = map.GetFieldById(map.GetFieldIdWithAmulet());
		string found = null;
		for(int r = 0; r < h; r++) for(int x = 0; x < w; x++) for(int d = 0; d < 2; d++)
		{
			int y = low ? h - 1 - r : r, nx = x + 1 - d, ny = y + d;
			if(nx >= w || ny >= h || c[x, y] == 0 || c[nx, ny] == 0 || c[x, y] == c[nx, ny]) continue;
			int t = c[x, y]; c[x, y] = c[nx, ny]; c[nx, ny] = t;
			bool made = InLine(c, x, y, w, h) || InLine(c, nx, ny, w, h);
			bool under = made && (InLine(c, amulet.x, amulet.y + 1, w, h));
			c[nx, ny] = c[x, y]; c[x, y] = t;
			if(made != line) continue;
			string drag = "drag LevelScene/Board/PlayArea/Jewel" + map.GetFieldByCoordinates(x, y).JewelId() + " " + (d == 0 ? "80 0" : "0 -80");
			if(!low || under) return drag;
			if(found == null) found = drag;
		}
		return found;
	}

	/// <summary>Drags and waits until the board settles, the level ends or a dialog opens.</summary>
	private static void Move(GameSession game, string drag)
	{
		game.Type(drag);
		game.RunUntil(() => Application.loadedLevelName != "LevelScene" || Ready() || GameLevelController.Instance.keyPartsCollected > 0 || DialogsController.Instance.OpenedDialogs > 0);
	}

	private static string Moves(GameSession game)
	{
		return Label(game, "LevelScene/LevelPanel/Moves/counter");
	}

	private static int Points(GameSession game)
	{
		return int.Parse(Label(game, "LevelScene/LevelPanel/Points/counter"));
	}

	private static void BackOnMap(GameSession game, string status)
	{
		game.RunUntil(() => Application.loadedLevelName == "MapScene" && game.IsOpen("LevelDialogPhone"));
		Assert.Equal("level_photo_" + status, game.Find("LevelDialogPhone(Clone)/photoSprite").GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void LinesScoreAndRefillAndTheAmuletWinsTheLevel()
	{
		using(GameSession game = new GameSession())
		{
			PlayLevel(game, 6, "MapScene/Map/Levels/Area1/Levelicon(Clone)#6");
			LevelMap map = JewelsController.Instance.levelMap;
			// A line away from the amulet: it scores and the board refills.
			Move(game, FindDrag(true));
			Assert.Equal("19", Moves(game));
			Assert.True(Points(game) > 0);
			Assert.Equal(0, GameLevelController.Instance.keyPartsCollected);
			foreach(Field f in map.fields) if(f.exists) Assert.NotNull(map.GetJewelByFieldId(f.id));
			while(GameLevelController.Instance.keyPartsCollected == 0 && Moves(game) != "0") Move(game, FindDrag(true, true));
			Assert.Equal(1, GameLevelController.Instance.keyPartsCollected);

			BackOnMap(game, "win");
			int stars = GameController.Instance.levels[6].userStars;
			Assert.True(stars > 0);
			game.RunUntil(() => game.Find("LevelDialogPhone(Clone)/star1").GetComponent<UISprite>().spriteName == "star_small");
			// The server keeps the result and pays the stars' coins.
			Assert.Equal((500 + new int[] { 10, 20, 30 }[stars - 1]).ToString(), Label(game, "UI Root/TopPanel/Coins/label"));
			Assert.Equal("level_placeholder_active", game.Find("MapScene/Map/Levels/Area1/Levelicon(Clone)#7/iconSprite").GetComponent<UISprite>().spriteName);
		}
	}

	[Fact]
	public void ASwapWithoutALineSwapsBack()
	{
		using(GameSession game = new GameSession())
		{
			PlayLevel(game, 6, "MapScene/Map/Levels/Area1/Levelicon(Clone)#6");
			LevelMap map = JewelsController.Instance.levelMap;
			int[] before = map.fields.ConvertAll(f => f.JewelId()).ToArray();
			Move(game, FindDrag(false));
			Assert.Equal(before, map.fields.ConvertAll(f => f.JewelId()).ToArray());
			Assert.Equal("20", Moves(game));
			Assert.Equal(0, Points(game));

			// A star bomb with no piece it may hit on its lines holds no lock on the refill.
			JewelsController.Instance.DoStarBombOnJewels(map.GetFieldIdWithAmulet(), map.fields);
			game.Type("wait 1");
			Assert.Empty(JewelsController.Instance.lockers);
		}
	}

	[Fact]
	public void OutOfMovesBuysMovesWithCashThenCancelLosesTheLevel()
	{
		using(GameSession game = new GameSession())
		{
			PlayLevel(game, 6, "MapScene/Map/Levels/Area1/Levelicon(Clone)#6", 1);
			Move(game, FindDrag(true));
			game.RunUntil(() => game.IsOpen("BuyMovesDialog"));
			game.Type("wait 1", "click BuyMovesDialog(Clone)/buy");
			game.RunUntil(() => !game.IsOpen("BuyMovesDialog") && Ready());
			Assert.Equal("5", Moves(game));
			Assert.Equal("10", Label(game, "UI Root/TopPanel/Cash/label"));
			while(Moves(game) != "0") Move(game, FindDrag(true));
			game.RunUntil(() => game.IsOpen("BuyMovesDialog"));
			game.Type("wait 1", "click BuyMovesDialog(Clone)/cancel");

			BackOnMap(game, "fail");
			Assert.Equal("4", Label(game, "UI Root/TopPanel/Lives/counter"));
			Assert.Equal(0, GameController.Instance.levels[6].userStars);
		}
	}

	[Fact]
	public void PauseResumesAndExitFailsBackToTheMapAndLogsTheStats()
	{
		TextWriter stderr = System.Console.Error;
		StringWriter log = new StringWriter();
		Environment.SetEnvironmentVariable("GAME_logLevel", "all");
		System.Console.SetError(log);
		try
		{
			using(GameSession game = new GameSession())
			{
				PlayLevel(game, 6, "MapScene/Map/Levels/Area1/Levelicon(Clone)#6");
				game.Type("click LevelScene/LevelPanel/PauseButton");
				Assert.True(game.IsOpen("PauseDialog"));
				// The pause dialog's backdrop covers the board: a move under it does nothing.
				LevelMap map = JewelsController.Instance.levelMap;
				int[] before = map.fields.ConvertAll(f => f.JewelId()).ToArray();
				game.Type(FindDrag(true), "wait 1");
				Assert.Equal(before, map.fields.ConvertAll(f => f.JewelId()).ToArray());
				game.Type("click PauseDialog(Clone)/resume");
				Assert.False(game.IsOpen("PauseDialog"));
				Assert.Equal("20", Moves(game));
				game.Type("click LevelScene/LevelPanel/SettingsButton/SettingsPanel/ButtonClose");
				Assert.True(game.IsOpen("ExitDialog"));
				game.Type("click ExitDialog(Clone)/exit");
				BackOnMap(game, "fail");
				Assert.Equal("4", Label(game, "UI Root/TopPanel/Lives/counter"));
			}
		}
		finally
		{
			System.Console.SetError(stderr);
			Environment.SetEnvironmentVariable("GAME_logLevel", null);
		}
		Assert.Contains("[Stats] level_start level=6 boosters=", log.ToString());
		Assert.Contains("[Stats] level_fail level=6 reason=endExit", log.ToString());
	}
}
