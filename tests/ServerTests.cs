using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class ServerTests : IDisposable
{
	private readonly GameServer server = new GameServer();
	private readonly ServerController sc;

	public ServerTests()
	{
		Engine.Reset();
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server.Start(port);

		GameObject controllers = new GameObject("Controllers");
		controllers.AddComponent<GameController>();
		controllers.AddComponent<UserController>();
		UserController.Instance.mobileID = Guid.NewGuid().ToString();
		sc = controllers.AddComponent<ServerController>();
		sc.serverAMFURL = "http://127.0.0.1:" + port + "/gateway.php";
	}

	public void Dispose()
	{
		server.Stop();
	}

	private static void RunUntil(Func<bool> done)
	{
		for (int i = 0; i < 500 && !done(); i++)
		{
			Engine.Step();
			Thread.Sleep(5);
		}
		Assert.True(done());
	}

	private void Load()
	{
		sc.StartCoroutine(sc.LoadGameData());
		RunUntil(() => sc.gameDataLoaded);
	}

	/// <summary>
	/// Waits for the calls in flight, then applies the server's profile.
	/// </summary>
	private void Sync()
	{
		RunUntil(NoCallInFlight);
		sc.UpdateProfile();
		RunUntil(NoCallInFlight);
	}

	private bool NoCallInFlight()
	{
		foreach (Transform call in sc.transform)
		{
			if (call.name.StartsWith("ServerCall_")) return false;
		}
		return true;
	}

	[Fact]
	public void LoadGameDataFillsTheGame()
	{
		Load();
		GameController gc = GameController.Instance;
		Assert.Equal(12, gc.levels.Count);
		Assert.True(gc.levels[1].isOpen);
		Assert.False(gc.levels[2].isOpen);
		Assert.Equal(3, gc.levels[1].stars.Length);
		Assert.Equal(1800, Config.free_life_time);
		Assert.Equal(Enum.GetNames(typeof(Boosters)).Length, gc.boosters.Count);
		Assert.True(gc.extraCash.ContainsKey("cash16"));
		Assert.Equal(12, gc.levelsPositions["levels"].list.Count);
		Assert.Equal(500, UserController.Instance.Coins);
		Assert.Equal(5, UserController.Instance.lives);
	}

	[Fact]
	public void BuyBoosterTakesCoinsAndRefusesWhenShort()
	{
		Load();
		int price = GameController.Instance.boosters["colorbox"].coinsPrice;
		int bought = 0;
		sc.OnBusterBought += () => bought++;

		UserController.Instance.Coins -= price;
		sc.BuyBooster("colorbox");
		RunUntil(() => bought == 1);
		Sync();
		Assert.Equal(500 - price, UserController.Instance.Coins);

		sc.AddCoins(-(500 - price - 10));
		Sync();
		UserController.Instance.Coins -= price;
		sc.BuyBooster("colorbox");
		RunUntil(() => UserController.Instance.Coins == 10);
		Assert.Equal(1, bought);
	}

	[Fact]
	public void SavedResultKeepsStarsAndOpensTheNextLevel()
	{
		Load();
		sc.SaveLevelResults(1, 1500, 2, true, 0, 0, 0);
		Sync();
		sc.SaveLevelResults(1, 900, 1, true, 0, 0, 0);
		Sync();
		Load();
		Assert.Equal(2, GameController.Instance.levels[1].userStars);
		Assert.Equal(1500, GameController.Instance.levels[1].userTopScore);
		Assert.True(GameController.Instance.levels[2].isOpen);
		Assert.Equal(2, UserController.Instance.maxLevel);
	}

	[Fact]
	public void RemoveLiveLowersLivesAndStartsTheRefill()
	{
		Load();
		sc.RemoveLive();
		RunUntil(() => UserController.Instance.lives == 4);
		Assert.InRange(UserController.Instance.lifeTimeLeft, 1, 1800);
	}
}
