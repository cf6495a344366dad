using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Game statistics: each event is written as one line through UDebug, "[Stats] event key=value ...".
/// Instance makes it on first use, under the Controllers object.
/// </summary>
public class StatsController : MonoBehaviour {
	private static StatsController instance;
	
	public static StatsController Instance {
		get {
			if (instance == null) {
				GameObject go = new GameObject("StatsController");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<StatsController>();
				go.transform.parent = Common.GetControllerHolder();
			}
			return instance;
		}
	}
	
	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}
	
	public void log_level_start(int level, List<Booster> boosters) {
		List<string> names = new List<string>();
		foreach (Booster b in boosters) {
			names.Add(b.name);
		}
		Write("level_start level=" + level + " boosters=" + string.Join(",", names.ToArray()));
	}
	
	public void log_succes_level(int lvl, int stars, int score, int moves, bool buyer) {
		Write("level_success level=" + lvl + " stars=" + stars + " score=" + score + " moves=" + moves + " buyer=" + buyer);
	}
	
	public void log_fail_level(int level, string reason) {
		Write("level_fail level=" + level + " reason=" + reason);
	}
	
	public void log_ondemand_booster(int lvl, int price, Booster booster) {
		Write("ondemand_booster level=" + lvl + " booster=" + booster.name + " price=" + price);
	}
	
	public void log_free_coins(int coins) {
		Write("free_coins coins=" + coins);
	}
	
	private void Write(string line) {
		UDebug.Log("[Stats] " + line);
	}
}
