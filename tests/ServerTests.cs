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
		Environment.SetEnvironmentVariable("GAME_realTimeFrames", "0");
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

	/// <summary>A buy the server refuses puts back the coins the caller took, and is not bought.</summary>
	[Fact]
	public void ARefusedBuyLeavesTheServersBalanceAndIsNotBought()
	{
		Load();
		int price = GameController.Instance.boosters["colorbox"].coinsPrice;
		int bought = 0;
		sc.OnBusterBought += () => bought++;
		sc.AddCoins(-(500 - 10));
		Sync();
		UserController.Instance.Coins -= price;
		sc.BuyBooster("colorbox");
		RunUntil(() => UserController.Instance.Coins == 10);
		Assert.Equal(0, bought);
	}
}
