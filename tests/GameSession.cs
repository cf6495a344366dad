// Test helper: a server stand-in on a free port, the settings pointed at it and at a new data
// folder, and the example's scenes started from StartScene, driven by the same typed commands.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameSession : IDisposable
{
	public readonly GameServer server = new GameServer();
	private readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	public readonly int port;

	/// <summary>serverUp false starts the game with its server down (server.Start(port) brings it up).</summary>
	public GameSession(bool serverUp = true)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		if(serverUp) server.Start(port);
		Environment.SetEnvironmentVariable("GAME_serverAMFURL", "http://127.0.0.1:" + port + "/gateway.php");
		Environment.SetEnvironmentVariable("GAME_dataPath", dataPath);
		// Frames back to back, faster than the wall clock.
		Environment.SetEnvironmentVariable("GAME_realTimeFrames", "0");
		Engine.Reset();
		// The same boards each run.
		UnityEngine.Random.seed = 1;
		// A new process has no language yet; the static one of a former session would stay.
		Localization.language = null;
		PlayerPrefs.Reload();
		Scenes.Register();
		Application.LoadLevel("StartScene");
		Program.Frames(1.5f);
	}

	/// <summary>
	/// A session whose server reads a copy of gamedata.json with changes: path, value, ... A path
	/// goes down by member names ("start.maxLevel"); in an array it takes the entry of that name
	/// ("boosters.steal.level"). A value is a number, or a string of JSON.
	/// </summary>
	public static GameSession WithServerData(params object[] changes)
	{
		string dir = AppContext.BaseDirectory;
		while(!File.Exists(Path.Combine(dir, "stubs", "GameServer", "gamedata.json"))) dir = Path.GetDirectoryName(dir);
		JsonNode data = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "stubs", "GameServer", "gamedata.json")));
		for(int i = 0; i < changes.Length; i += 2)
		{
			string[] keys = ((string)changes[i]).Split('.');
			JsonNode node = data;
			for(int k = 0; k < keys.Length - 1; k++) node = node is JsonArray ? node.AsArray().First(n => (string)n["name"] == keys[k]) : node[keys[k]];
			node[keys[keys.Length - 1]] = changes[i + 1] is string json ? JsonNode.Parse(json) : (int)changes[i + 1];
		}
		string path = Path.Combine(Path.GetTempPath(), "gamedata-" + Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(path, data.ToJsonString());
		Environment.SetEnvironmentVariable("GAME_serverData", path);
		try
		{
			return new GameSession();
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_serverData", null);
		}
	}

	public void Dispose()
	{
		server.Stop();
		Engine.Reset();
	}

	/// <summary>Typed commands, one per line, as a player types them.</summary>
	public void Type(params string[] lines)
	{
		foreach(string line in lines) Program.Execute(line);
	}

	public GameObject Find(string path)
	{
		return Program.Resolve(path);
	}

	/// <summary>The text of the label at path; null while there is no such object.</summary>
	public string Text(string path)
	{
		GameObject go = Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	public void RunUntil(Func<bool> done, float maxSeconds = 30f)
	{
		for(float t = 0; t < maxSeconds && !done(); t += 0.1f) Program.Frames(0.1f);
		Assert.True(done());
	}

	/// <summary>Plays as a guest in English up to the map.</summary>
	public void StartAsGuest()
	{
		Type("click guest", "click flag_en");
		RunUntil(() => Application.loadedLevelName == "MapScene" && GameController.Instance.mapBackground != null);
		Program.Frames(2f);
	}

	/// <summary>Plays as a guest past level 2 up to the map, and takes the day's bonus it shows.</summary>
	public void StartAsGuestTakingTheDailyBonus()
	{
		StartAsGuest();
		RunUntil(() => IsOpen("DailyBonusDialog"));
		Type("click DailyBonusDialog(Clone)/take", "wait 1");
	}

	public bool IsOpen(string dialog)
	{
		return DialogsController.Instance.IsDialogOpened(dialog + "(Clone)");
	}
}
