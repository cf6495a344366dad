// Stand-in for the game's server, which is not available: an HTTP listener on 127.0.0.1 that
// answers the AMF remoting calls of ServerController at POST /gateway.php (read with the
// project's AmfReader, answered with its AmfWriter) and the pictures under GET /resources/
// (a blank placeholder PNG for any .jpg or .png; the story's pictures after storyDelay seconds).
// Players live in memory; the config, levels, boosters, extras, friends' results and what a new
// player starts with come from gamedata.json beside this file.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Amf;

public class GameServer
{
	private class Player
	{
		public int coins;
		public int cash;
		public int lives;
		public int maxLevel;
		public DateTime refillStart;
		public Dictionary<string, object> boosters = new Dictionary<string, object>();
		public Dictionary<int, int[]> results = new Dictionary<int, int[]>();	// level -> best stars, best score
		public List<string> friends = new List<string>();
		public List<string> receivedGifts = new List<string>();
		public DateTime lastBonusDay;
		public int consecutiveDays;
	}

	private readonly Dictionary<string, object> data;
	private readonly string levelsPositions;
	private readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
	private HttpListener listener;
	private string resourcesUrl;

	public GameServer()
	{
		string text = File.ReadAllText(FindDataFile());
		data = (Dictionary<string, object>)Plain(JsonDocument.Parse(text).RootElement);
		levelsPositions = JsonDocument.Parse(text).RootElement.GetProperty("levelsPositions").GetRawText();
	}

	public void Start(int port)
	{
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Task.Run(Listen);
	}

	public void Stop()
	{
		if (listener != null)
		{
			listener.Close();
			listener = null;
		}
	}

	private async Task Listen()
	{
		HttpListener current = listener;
		while (current.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await current.GetContextAsync();
			}
			catch (Exception)
			{
				return;
			}
			// Each request on its own, so a held-back picture holds back nothing else.
			_ = Task.Run(() => Handle(context));
		}
	}

	private void Handle(HttpListenerContext context)
	{
		try
		{
			Answer(context);
		}
		catch (Exception e)
		{
			System.Console.Error.WriteLine("[GameServer] " + e.Message);
			context.Response.StatusCode = 500;
		}
		context.Response.Close();
	}

	private void Answer(HttpListenerContext context)
	{
		string path = context.Request.Url.AbsolutePath;
		byte[] answer;
		if (context.Request.HttpMethod == "POST" && path == "/gateway.php")
		{
			MemoryStream body = new MemoryStream();
			context.Request.InputStream.CopyTo(body);
			lock (players)
			{
				resourcesUrl = "http://" + context.Request.Url.Authority + "/resources/";
				answer = Remoting(AmfReader.Deserialize(body.ToArray()));
			}
			context.Response.ContentType = "application/x-amf";
		}
		else if (path.StartsWith("/resources/") && (path.EndsWith(".jpg") || path.EndsWith(".png")))
		{
			if (path.StartsWith("/resources/story/"))
			{
				Thread.Sleep(UnityEngine.StandInSettings.GetInt("storyDelay", 0) * 1000);
			}
			answer = BlankPng(16, 16);
			context.Response.ContentType = "image/png";
		}
		else
		{
			context.Response.StatusCode = 404;
			return;
		}
		context.Response.OutputStream.Write(answer, 0, answer.Length);
	}

	/// <summary>
	/// Answers each body "GameService.method" with "{response}/onResult", or "/onStatus" and a
	/// description when the call fails.
	/// </summary>
	private byte[] Remoting(AmfMessage request)
	{
		AmfMessage response = new AmfMessage();
		foreach (AmfBody body in request.Bodies)
		{
			AmfBody reply = new AmfBody();
			reply.Response = "null";
			try
			{
				reply.Value = Call(body.Target.Substring(body.Target.LastIndexOf('.') + 1), (object[])body.Value);
				reply.Target = body.Response + "/onResult";
			}
			catch (Exception e)
			{
				reply.Value = new Dictionary<string, object> { { "description", e.Message } };
				reply.Target = body.Response + "/onStatus";
			}
			response.Bodies.Add(reply);
		}
		return AmfWriter.Serialize(response);
	}

	private Dictionary<string, object> Call(string method, object[] args)
	{
		Player player = GetPlayer((string)args[0]);
		Refill(player);
		Dictionary<string, object> result = new Dictionary<string, object>();
		switch (method)
		{
			case "loadGameData":
				player.friends.Clear();
				foreach (object fid in ((Amf3Array)args[1]).DenseArray)
				{
					player.friends.Add((string)fid);
				}
				LoadGameData(player, result);
				break;
			case "refreshLives":
			case "refreshItems":
			case "getProfile":
				break;
			case "removeLive":
				if (player.lives > 0)
				{
					if (player.lives == MaxLives)
					{
						player.refillStart = DateTime.UtcNow;
					}
					player.lives--;
				}
				break;
			case "addCoins":
				player.coins = Math.Max(0, player.coins + (int)args[1]);
				break;
			case "buyBooster":
				result["ok"] = BuyBooster(player, (string)args[1]);
				break;
			case "useBooster":
				string used = (string)args[1] == "destroy" ? "breakice" : (string)args[1];
				if (player.boosters.ContainsKey(used) && (int)player.boosters[used] > 0)
				{
					player.boosters[used] = (int)player.boosters[used] - 1;
				}
				break;
			case "getGift":
				GetGift(player, (string)args[1], (string)args[2]);
				break;
			case "saveLevelResults":
				result["passedFriends"] = SaveLevelResults(player, (int)args[1], (int)args[2], (int)args[3], (bool)args[4], (int)args[5]);
				break;
			case "buyExtra":
				// Packs are paid with real money, which only a verified purchase proves; none is.
				result["ok"] = false;
				break;
			case "verifyAndroidPayment":
				// There is no payment here: every purchase is refused.
				result["result"] = "0";
				break;
			default:
				throw new ArgumentException("unknown method " + method);
		}
		result["profile"] = Profile(player);
		return result;
	}

	private void LoadGameData(Player player, Dictionary<string, object> result)
	{
		Amf3Array config = new Amf3Array();
		foreach (KeyValuePair<string, object> pair in Data("config"))
		{
			config.AssociativeArray[pair.Key] = pair.Value;
		}
		result["config"] = config;

		List<object> levels = new List<object>();
		foreach (Dictionary<string, object> level in (List<object>)data["levels"])
		{
			Dictionary<string, object> copy = new Dictionary<string, object>(level);
			int[] best;
			player.results.TryGetValue((int)level["id"], out best);
			copy["isOpen"] = (int)level["id"] <= player.maxLevel;
			copy["userStars"] = best != null ? best[0] : 0;
			copy["userTopScore"] = best != null ? best[1] : 0;
			levels.Add(copy);
		}
		result["levels"] = levels;

		List<object> locations = new List<object>();
		foreach (Dictionary<string, object> location in (List<object>)data["locations"])
		{
			Dictionary<string, object> copy = new Dictionary<string, object>(location);
			copy["isOpen"] = ((int)location["id"] - 1) * 10 < player.maxLevel;
			locations.Add(copy);
		}
		result["locations"] = locations;
		result["boosters"] = data["boosters"];
		result["extras"] = data["extras"];
		result["levelsPositions"] = levelsPositions;

		List<object> friends = new List<object>();
		foreach (string fid in player.friends)
		{
			if (Data("friends").ContainsKey(fid))
			{
				Dictionary<string, object> friend = (Dictionary<string, object>)Data("friends")[fid];
				List<string> scores = new List<string>();
				foreach (object score in (List<object>)friend["scores"])
				{
					scores.Add(score + "-0");
				}
				friends.Add(new Dictionary<string, object> {
					{ "fid", fid }, { "maxLevel", friend["maxLevel"] }, { "stars", friend["stars"] },
					{ "highScores", string.Join(",", scores) }, { "avatarUrl", resourcesUrl + "avatars/" + fid + ".jpg" } });
			}
		}
		result["friends"] = friends;

		// The bonus is granted on the first load of a day; days in a row raise it. The client
		// adds the coins (DailyBonusDialog).
		Dictionary<string, object> bonus = new Dictionary<string, object> { { "isBonus", false }, { "consecutive", player.consecutiveDays }, { "cs_bonus", 0 }, { "fr_bonus", 0 } };
		DateTime today = DateTime.UtcNow.Date;
		if (player.lastBonusDay != today)
		{
			player.consecutiveDays = player.lastBonusDay == today.AddDays(-1) ? player.consecutiveDays + 1 : 1;
			player.lastBonusDay = today;
			List<object> coins = (List<object>)Data("dailyBonus")["coins"];
			bonus["isBonus"] = true;
			bonus["consecutive"] = player.consecutiveDays;
			bonus["cs_bonus"] = coins[Math.Min(player.consecutiveDays, coins.Count) - 1];
			bonus["fr_bonus"] = friends.Count * (int)Data("config")["dailyBonus_friendBonus"];
		}
		result["dailyBonus"] = bonus;
	}

	/// <summary>
	/// Takes the price (cash for extra_moves, coins for the others); refused when the player is short.
	/// The booster is used at once by the game, so no count is kept for it.
	/// </summary>
	private bool BuyBooster(Player player, string name)
	{
		Dictionary<string, object> booster = FindBooster(name);
		if (name == "extra_moves")
		{
			int price = (int)booster["cashPrice"];
			if (player.cash < price) return false;
			player.cash -= price;
		}
		else
		{
			int price = (int)booster["coinsPrice"];
			if (player.coins < price) return false;
			player.coins -= price;
		}
		return true;
	}

	private void GetGift(Player player, string giftName, string fromFBID)
	{
		if (giftName == "lives")
		{
			player.lives = Math.Min(MaxLives, player.lives + 1);
		}
		else
		{
			FindBooster(giftName);
			int count = player.boosters.ContainsKey(giftName) ? (int)player.boosters[giftName] : 0;
			player.boosters[giftName] = Math.Min(count + 1, (int)Data("config")["max_gift_amount"]);
		}
		player.receivedGifts.Add(fromFBID + ":" + giftName);
	}

	/// <summary>
	/// Keeps the best stars and score; a success opens the next level. Answers how many of the
	/// player's friends the score passed on that level.
	/// </summary>
	private int SaveLevelResults(Player player, int level, int points, int stars, bool success, int coins)
	{
		int[] best;
		if (!player.results.TryGetValue(level, out best))
		{
			best = new int[2];
			player.results[level] = best;
		}
		int oldScore = best[1];
		// The client sends no coins for a win; stars beyond the best pay game_starCoins (totals for 1, 2, 3 stars).
		int[] starCoins = Array.ConvertAll(((string)Data("config")["game_starCoins"]).Split(','), int.Parse);
		if (success && stars > best[0]) coins += starCoins[stars - 1] - (best[0] > 0 ? starCoins[best[0] - 1] : 0);
		best[0] = Math.Max(best[0], stars);
		best[1] = Math.Max(best[1], points);
		player.coins = Math.Max(0, player.coins + coins);
		if (success && level + 1 > player.maxLevel && level < ((List<object>)data["levels"]).Count)
		{
			player.maxLevel = level + 1;
		}

		int passed = 0;
		foreach (string fid in player.friends)
		{
			if (Data("friends").ContainsKey(fid))
			{
				List<object> scores = (List<object>)((Dictionary<string, object>)Data("friends")[fid])["scores"];
				if (level <= scores.Count && (int)scores[level - 1] >= oldScore && (int)scores[level - 1] < points)
				{
					passed++;
				}
			}
		}
		return passed;
	}

	private Dictionary<string, object> Profile(Player player)
	{
		int freeLifeTime = FreeLifeTime;
		int lifeTimeLeft = player.lives < MaxLives ? freeLifeTime - (int)(DateTime.UtcNow - player.refillStart).TotalSeconds : 0;
		return new Dictionary<string, object> {
			{ "coins", player.coins }, { "cash", player.cash }, { "lives", player.lives }, { "maxLives", MaxLives },
			{ "lifeTimeLeft", lifeTimeLeft }, { "lifeTimeDelta", freeLifeTime }, { "unlimTimeLeft", 0 },
			{ "maxLevel", player.maxLevel }, { "boosters", player.boosters } };
	}

	/// <summary>
	/// A life comes back every free_life_time seconds while the player has fewer than the maximum.
	/// </summary>
	private void Refill(Player player)
	{
		if (player.lives >= MaxLives)
		{
			return;
		}
		int gained = (int)((DateTime.UtcNow - player.refillStart).TotalSeconds / FreeLifeTime);
		player.lives = Math.Min(MaxLives, player.lives + gained);
		player.refillStart = player.refillStart.AddSeconds(gained * FreeLifeTime);
	}

	private Player GetPlayer(string id)
	{
		Player player;
		if (!players.TryGetValue(id, out player))
		{
			Dictionary<string, object> start = Data("start");
			player = new Player();
			player.coins = (int)start["coins"];
			player.cash = (int)start["cash"];
			player.lives = (int)start["lives"];
			player.maxLevel = start.ContainsKey("maxLevel") ? (int)start["maxLevel"] : 1;
			player.refillStart = DateTime.UtcNow;
			Dictionary<string, object> owned = start.ContainsKey("boosters") ? (Dictionary<string, object>)start["boosters"] : new Dictionary<string, object>();
			foreach (Dictionary<string, object> booster in (List<object>)data["boosters"])
			{
				string name = (string)booster["name"];
				player.boosters[name] = owned.ContainsKey(name) ? owned[name] : 0;
			}
			players[id] = player;
		}
		return player;
	}

	private Dictionary<string, object> FindBooster(string name)
	{
		foreach (Dictionary<string, object> booster in (List<object>)data["boosters"])
		{
			if ((string)booster["name"] == name) return booster;
		}
		throw new ArgumentException("unknown booster " + name);
	}

	private int MaxLives
	{
		get { return (int)Data("start")["maxLives"]; }
	}

	private int FreeLifeTime
	{
		get { return (int)Data("config")["free_life_time"]; }
	}

	private Dictionary<string, object> Data(string key)
	{
		return (Dictionary<string, object>)data[key];
	}

	/// <summary>
	/// JSON as plain values: objects as dictionaries, arrays as lists, whole numbers as int.
	/// </summary>
	private static object Plain(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Dictionary<string, object> members = new Dictionary<string, object>();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					members[property.Name] = Plain(property.Value);
				}
				return members;
			case JsonValueKind.Array:
				List<object> items = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
				{
					items.Add(Plain(item));
				}
				return items;
			case JsonValueKind.Number:
				int number;
				return element.TryGetInt32(out number) ? (object)number : element.GetDouble();
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	/// <summary>
	/// gamedata.json: the setting serverData, else stubs/GameServer/ found upward from the working
	/// folder or from the program's folder.
	/// </summary>
	private static string FindDataFile()
	{
		string path = UnityEngine.StandInSettings.Get("serverData", "");
		if (path.Length > 0) return path;
		foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (string dir = start; dir != null; dir = Path.GetDirectoryName(dir))
			{
				path = Path.Combine(dir, "stubs", "GameServer", "gamedata.json");
				if (File.Exists(path)) return path;
			}
		}
		throw new FileNotFoundException("stubs/GameServer/gamedata.json not found");
	}

	/// <summary>
	/// A grey picture as PNG bytes: RGB rows with filter 0, zlib-packed.
	/// </summary>
	private static byte[] BlankPng(int width, int height)
	{
		MemoryStream pixels = new MemoryStream();
		using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
		{
			for (int y = 0; y < height; y++)
			{
				zlib.WriteByte(0);
				for (int x = 0; x < width * 3; x++)
				{
					zlib.WriteByte(128);
				}
			}
		}
		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
		byte[] header = new byte[13];
		System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(0), width);
		System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
		header[8] = 8;	// bit depth
		header[9] = 2;	// RGB
		Chunk(png, "IHDR", header);
		Chunk(png, "IDAT", pixels.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	private static void Chunk(Stream png, string type, byte[] content)
	{
		byte[] typed = new byte[content.Length + 4];
		System.Text.Encoding.ASCII.GetBytes(type).CopyTo(typed, 0);
		content.CopyTo(typed, 4);
		uint crc = 0xFFFFFFFF;
		foreach (byte b in typed)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++)
			{
				crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
		}
		byte[] number = new byte[4];
		System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(number, content.Length);
		png.Write(number, 0, 4);
		png.Write(typed, 0, typed.Length);
		System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
		png.Write(number, 0, 4);
	}
}
