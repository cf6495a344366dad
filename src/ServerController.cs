/*
 * Talks to the game server: every call is an AMF remoting POST to serverAMFURL through a
 * RemoteManager on a child object (see AmfRequest). Each answer carries the player's profile,
 * which is copied to UserController and the booster counts before the call's own handling.
 * LoadGameData fills GameController and Config for a session; the other calls keep them in step.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Amf;

public class ServerController : MonoBehaviour
{
	public static ServerController Instance;
	public static bool isAlive;

	public string serverAMFURL;
	public bool mapBackgroundDownloadInProcess;
	/// <summary>
	/// True once LoadGameData has filled the game data.
	/// </summary>
	public bool gameDataLoaded;

	public event EventHandler OnLivesRefresh;
	public event EventHandler OnBusterBought;
	public event Action<string> OnPurchaseVerified;

	void Awake()
	{
		Instance = this;
		isAlive = true;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			isAlive = false;
			Instance = null;
		}
	}

	#region Calls
	/// <summary>
	/// Profile, config, levels with the player's results, locations, boosters, extras, daily bonus,
	/// map positions and, for a Facebook player, the friends' results.
	/// </summary>
	public IEnumerator LoadGameData()
	{
		gameDataLoaded = false;
		List<object> fids = new List<object>();
		if (UserController.Instance.isFB && FacebookController.Instance != null && FacebookController.Instance.friends != null)
		{
			foreach (string fid in FacebookController.Instance.friends.Keys)
			{
				fids.Add(fid);
			}
		}

		bool answered = false;
		Dictionary<string, object> data = null;
		Call("loadGameData", delegate(Dictionary<string, object> result) { data = result; answered = true; }, fids);
		while (!answered)
		{
			yield return null;
		}
		if (data == null)
		{
			yield break;
		}

		GameController gc = GameController.Instance;
		UserController.Instance.maxLevel = ToInt(((Dictionary<string, object>)data["profile"])["maxLevel"]);
		Config.Init((Amf3Array)data["config"]);

		gc.levels = new Dictionary<int, Level>();
		foreach (Dictionary<string, object> item in List(data["levels"]))
		{
			Level level = Fill(new Level(), item);
			level.stars = level.ParseStarsSettings((Amf3Array)item["stars"]);
			gc.levels[level.id] = level;
		}

		gc.locations = new Dictionary<int, Location>();
		foreach (Dictionary<string, object> item in List(data["locations"]))
		{
			Location location = Fill(new Location(), item);
			gc.locations[location.id] = location;
		}

		gc.boosters = new Dictionary<string, Booster>();
		foreach (Dictionary<string, object> item in List(data["boosters"]))
		{
			Booster booster = Fill(new Booster(), item);
			gc.boosters[booster.name] = booster;
		}
		ApplyProfile(data);

		gc.extraCoins = new Dictionary<string, Extra>();
		gc.extraLives = new Dictionary<string, Extra>();
		gc.extraCash = new Dictionary<string, Extra>();
		foreach (Dictionary<string, object> item in List(data["extras"]))
		{
			Extra extra = Fill(new Extra(), item);
			Dictionary<string, Extra> extras = extra.name == "coins" ? gc.extraCoins : (extra.name == "lives" ? gc.extraLives : gc.extraCash);
			extras[extra.name + extra.id] = extra;
		}
		StoreController.Instance.RequestProductList();

		gc.dailyBonus = Fill(new DailyBonus(), (Dictionary<string, object>)data["dailyBonus"]);
		gc.levelsPositions = new JSONObject((string)data["levelsPositions"]);

		// Friends go in after the levels: setting highScores adds each friend to its levels.
		// The player is among them too (me): Friend keeps every avatar on its entry here.
		gc.friends = new Dictionary<string, Friend>();
		if (UserController.Instance.isFB)
		{
			Friend me = new Friend(UserController.Instance.fbID, UserController.Instance.fbNAME);
			me.me = me.installed = true;
			gc.friends[me.fid] = me;
			foreach (KeyValuePair<string, string> pair in FacebookController.Instance.friends)
			{
				gc.friends[pair.Key] = new Friend(pair.Key, pair.Value);
			}
			foreach (Dictionary<string, object> item in List(data["friends"]))
			{
				Friend friend = gc.friends[(string)item["fid"]];
				Fill(friend, item);
				friend.installed = true;
				friend.highScores = (string)item["highScores"];
			}
			// The gifts read before the friends were known get their senders now.
			FacebookController.Instance.GetActualGifts();
		}
		gameDataLoaded = true;
	}

	public void RefreshLives()
	{
		Call("refreshLives", delegate(Dictionary<string, object> result)
		{
			if (result == null) return;
			if (GameController.Instance.lives != null)
			{
				GameController.Instance.lives.Init();
			}
			OnLivesInitedFake();
		});
	}

	public void OnLivesInitedFake()
	{
		if (OnLivesRefresh != null)
		{
			OnLivesRefresh();
		}
	}

	public void RemoveLive()
	{
		Call("removeLive", null);
	}

	public void AddCoins(int delta)
	{
		Call("addCoins", null, delta);
	}

	/// <summary>
	/// OnBusterBought is raised only when the server took the price; a refused buy leaves the
	/// balance as the server has it, which puts back what the caller took beforehand.
	/// </summary>
	public void BuyBooster(string name)
	{
		Call("buyBooster", delegate(Dictionary<string, object> result)
		{
			if (result != null && (bool)result["ok"] && OnBusterBought != null)
			{
				OnBusterBought();
			}
		}, name);
	}

	public void UseBooster(string name)
	{
		Call("useBooster", null, name);
	}

	public void RefreshItems()
	{
		Call("refreshItems", delegate(Dictionary<string, object> result)
		{
			GameController.Instance.OnBoostersInitedFake();
		});
	}

	public void GetGift(string giftName, string fromFBID)
	{
		Call("getGift", delegate(Dictionary<string, object> result)
		{
			GiftsController.Instance.getGiftResponce = true;
		}, giftName, fromFBID);
	}

	/// <summary>
	/// The last two values are sent as the caller gives them (GameLevelController passes 0, 0).
	/// The answer tells how many friends the result passed.
	/// </summary>
	public void SaveLevelResults(int level, int points, int stars, bool success, int coins, int value1, int value2)
	{
		Call("saveLevelResults", delegate(Dictionary<string, object> result)
		{
			if (result != null)
			{
				GameController.Instance.levelFinishedAdvansed = ToInt(result["passedFriends"]);
			}
		}, level, points, stars, success, coins, value1, value2);
	}

	public void BuyExtraLives(int id)
	{
		Call("buyExtra", null, "lives", id);
	}

	public void BuyExtraCoins(int id)
	{
		Call("buyExtra", null, "coins", id);
	}

	public void BuyExtraCash(int id)
	{
		Call("buyExtra", null, "cash", id);
	}

	/// <summary>
	/// Raises OnPurchaseVerified with the server's answer; "0" means refused.
	/// </summary>
	public void SendVerifyAndroidPaymentRequest(string orderId, string packNo, string originalJson, string signature)
	{
		Call("verifyAndroidPayment", delegate(Dictionary<string, object> result)
		{
			if (OnPurchaseVerified != null)
			{
				OnPurchaseVerified(result != null ? result["result"].ToString() : "0");
			}
		}, orderId, packNo, originalJson, signature);
	}

	public void UpdateProfile()
	{
		Call("getProfile", delegate(Dictionary<string, object> result)
		{
			if (result != null && GameController.Instance.lives != null)
			{
				GameController.Instance.lives.Init();
			}
		});
	}

	/// <summary>
	/// Downloads the map slices missing from persistent storage (slice 1 is bundled), first to last;
	/// 0 for either bound means the whole map (2 to 50).
	/// </summary>
	public void GetBackgroundIfNeeded(int first, int last)
	{
		StartCoroutine(DownloadMapBackgrounds(first > 1 ? first : 2, last > 0 ? last : 50));
	}

	private IEnumerator DownloadMapBackgrounds(int first, int last)
	{
		mapBackgroundDownloadInProcess = true;
		string device = retinaProAtlasController.realDeviceName;
		string folder = Path.Combine(Path.Combine(Application.persistentDataPath, "MapBackgrounds"), device);
		string link = serverAMFURL.Replace("/gateway.php", Config.RESOURCES_PART_URL) + "/map_backgrounds/" + device + "/";
		Directory.CreateDirectory(folder);
		int i = first;
		for (; i <= last && mapBackgroundDownloadInProcess; i++)
		{
			string path = Path.Combine(folder, "map_" + i + ".jpg");
			if (File.Exists(path))
			{
				continue;
			}
			WWW request = new WWW(link + "map_" + i + ".jpg");
			yield return request;
			if (request.error != null)
			{
				Debug.LogWarning("[ServerController] map slice " + i + ": " + request.error);
				break;
			}
			File.WriteAllBytes(path, request.bytes);
		}
		// The whole map is on disk: MapBackgroundInit stops holding the map at the loaded slices.
		if (i > last && first == 2 && last == 50)
		{
			PlayerPrefs.SetInt("map_backgrounds_ready", 1);
			PlayerPrefs.Save();
		}
		mapBackgroundDownloadInProcess = false;
	}
	#endregion

	#region Helpers
	/// <summary>
	/// Posts method with the player id and args; the answer's profile is applied before onResult.
	/// </summary>
	private void Call(string method, Action<Dictionary<string, object>> onResult, params object[] args)
	{
		object[] values = new object[args.Length + 1];
		values[0] = UserController.Instance.PlayerId;
		args.CopyTo(values, 1);

		GameObject holder = new GameObject("ServerCall_" + method);
		holder.transform.parent = transform;
		RemoteManager remote = holder.AddComponent<RemoteManager>();
		remote.url = serverAMFURL;
		remote.AddHeader("Content-Type", "application/x-amf");
		AmfRequest request = holder.AddComponent<AmfRequest>();
		request.method = method;
		request.args = values;
		request.onResult = delegate(Dictionary<string, object> result)
		{
			if (result != null)
			{
				ApplyProfile(result);
			}
			if (onResult != null)
			{
				onResult(result);
			}
		};
		remote.Call(request);
	}

	private void ApplyProfile(Dictionary<string, object> result)
	{
		Dictionary<string, object> profile = (Dictionary<string, object>)result["profile"];
		UserController user = UserController.Instance;
		if (user.Coins != ToInt(profile["coins"])) user.Coins = ToInt(profile["coins"]);
		if (user.Cash != ToInt(profile["cash"])) user.Cash = ToInt(profile["cash"]);
		user.lives = ToInt(profile["lives"]);
		user.maxLives = ToInt(profile["maxLives"]);
		user.lifeTimeLeft = ToInt(profile["lifeTimeLeft"]);
		user.lifeTimeDelta = ToInt(profile["lifeTimeDelta"]);
		user.unlimTimeLeft = ToInt(profile["unlimTimeLeft"]);
		// A level opened here before the server saved it stays open.
		user.maxLevel = Mathf.Max(user.maxLevel, ToInt(profile["maxLevel"]));
		Dictionary<string, Booster> boosters = GameController.Instance.boosters;
		if (boosters != null)
		{
			foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)profile["boosters"])
			{
				if (boosters.ContainsKey(pair.Key))
				{
					boosters[pair.Key].userCount = ToInt(pair.Value);
				}
			}
		}
	}

	/// <summary>
	/// Copies each value to the public field of the same name when the types allow.
	/// </summary>
	private static T Fill<T>(T target, Dictionary<string, object> values)
	{
		foreach (KeyValuePair<string, object> pair in values)
		{
			FieldInfo field = target.GetType().GetField(pair.Key);
			if (field == null || pair.Value == null)
			{
				continue;
			}
			if (field.FieldType.IsInstanceOfType(pair.Value))
			{
				field.SetValue(target, pair.Value);
			}
			else if (pair.Value is IConvertible && (field.FieldType.IsPrimitive || field.FieldType == typeof(string)))
			{
				field.SetValue(target, Convert.ChangeType(pair.Value, field.FieldType));
			}
		}
		return target;
	}

	private static List<object> List(object value)
	{
		return ((Amf3Array)value).DenseArray;
	}

	private static int ToInt(object value)
	{
		return Convert.ToInt32(value);
	}
	#endregion
}
