/*
 * Keeps game-wide tuning and settings as static fields that Init fills from a server-sent AMF
 * associative array, plus a cache of sound clips. Init copies most values straight across,
 * restarts the free-coins timer on GameController when it reads zero, and parses two
 * comma-separated strings into the star coin amounts and the id-to-price map. LoadSoundEffects
 * fills the clip dictionary from Resources only while it is empty, so repeat calls do nothing.
 * Fields read before Init runs hold their initializers or the defaults of 0 and null.
 */
using UnityEngine;
using System.Collections.Generic;
using Amf;

public static class Config
{
    public static int score_explodedGem;
    public static int score_threeGems;
    public static int score_powerGem;
    public static int score_starGem;
    public static int score_hiperGem;		// match5 (hypercube)
    public static int reward_for_moves_remains;
    public static int amulet_piece_getting_score;

    public static int prompt_moves_left;

    public static int extra_moves;
    public static int extra_moves_booster;

    public static int sleep_duration;
    public static int smoke_duration;
    public static int poacher_sleep_duration;

    public static int radius_bomb_radius;
    public static int bomb_effect_rows;
    public static int bomb_min_rows;
    public static int bomb_max_rows;

    public static int free_life_time;
    public static int friend_value;
    public static int cash_value;

    public static string dailyBonus_returnDays;
    public static int dailyBonus_friendBonus;
    public static int boosterTimeLimit;
    public static int livesTimeLimit;
    public static int boostersLimit;
    public static int free_coins_timer;
	public static int free_coins_amount;
	public static int free_coins_levels_panel;

    public static string RESOURCES_PART_URL = "/resources";

    /// <summary>
    /// Three coin amounts parsed from game_starCoins; stays null, or keeps an earlier value, when
    /// that string does not split into exactly three parts.
    /// </summary>
    public static int[] starCoins;

    public static string SUPPORT_EMAIL;

    public static string FACEBOOK_PAGE_ID;

    public static string iTunes_App_ID;

    public static string notification_title;

    public static string notification_description;

    /// <summary>
    /// The default of 5 holds only until Init overwrites it with the server's promo_levels_delta.
    /// </summary>
    public static int promo_levels_delta = 5;

	// Life gift for iOS
	public static bool ios_lives_gift_allowed = false;
	/// <summary>
	/// Init does not set this value, so it keeps its initializer unless other code assigns it.
	/// </summary>
	public static string livesXpromoUrl = "https://www.game-promo.example/api_banners/xpromo_nolifes/init/bl/en/";

	/// <summary>
	/// Clips keyed by sound effect type, filled once by LoadSoundEffects; a key can map to null
	/// when its asset did not load as an AudioClip.
	/// </summary>
	public static Dictionary<soundEffectsTypes, AudioClip> allAudioClips = new Dictionary<soundEffectsTypes, AudioClip>();
	public static Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();

	/// <summary>
	/// Resource id to slashed price, built from coins_slashed_prices; entries accumulate across
	/// Init calls and the first price seen for an id is kept.
	/// </summary>
	public static Dictionary<int, int> coinsSlashedPrices = new Dictionary<int, int>();

    /// <summary>
    /// Reads each key from the array's associative part and stores it in the matching field,
    /// unboxing integers with casts and taking text with ToString. The free-coins timer check needs
    /// free_coins_timer to be assigned first, which is why it follows that line.
    /// </summary>
    public static void Init(Amf3Array data)
    {

        score_explodedGem = (int)data.AssociativeArray["score_explodedGem"];
        score_threeGems = (int)data.AssociativeArray["score_threeGems"];
        score_powerGem = (int)data.AssociativeArray["score_powerGem"];
        score_starGem = (int)data.AssociativeArray["score_starGem"];
        score_hiperGem = (int)data.AssociativeArray["score_hiperGem"];
        reward_for_moves_remains = (int)data.AssociativeArray["reward_for_moves_remains"];
        amulet_piece_getting_score = (int)data.AssociativeArray["amulet_piece_getting_score"];

        prompt_moves_left = (int)data.AssociativeArray["prompt_moves_left"];

        extra_moves = (int)data.AssociativeArray["extra_moves"];
        extra_moves_booster = (int)data.AssociativeArray["extra_moves_booster"];

        radius_bomb_radius = (int)data.AssociativeArray["radius_bomb_radius"];
        bomb_effect_rows = (int)data.AssociativeArray["bomb_effect_rows"];
        bomb_min_rows = (int)data.AssociativeArray["bomb_min_rows"];
        bomb_max_rows = (int)data.AssociativeArray["bomb_max_rows"];

        free_coins_timer = (int)data.AssociativeArray["free_coins_timer"];
		free_coins_amount = (int)data.AssociativeArray["free_coins_amount"];
		free_coins_levels_panel = (int)data.AssociativeArray["free_coins_levels_panel"];

		// A timer at zero is restarted at the full server duration, e.g. a stored 0 with
		// free_coins_timer 3600 becomes 3600 and is marked active; a nonzero timer is left running
		// as it is.
		if (GameController.Instance.currentFreeCoinsTimer == 0)
		{
			GameController.Instance.currentFreeCoinsTimer = free_coins_timer;
			GameController.Instance.isFreeCoinsTimerActive = true;
		}

        free_life_time = (int)data.AssociativeArray["free_life_time"];

        friend_value = (int)data.AssociativeArray["friend_value"];
        cash_value = (int)data.AssociativeArray["cash_value"];

        // Kept as text through ToString rather than an int cast, so whatever format the server
        // sends is passed on unparsed.
        dailyBonus_returnDays = data.AssociativeArray["dailyBonus_returnDays"].ToString();
        dailyBonus_friendBonus = (int)data.AssociativeArray["dailyBonus_friendBonus"];

        promo_levels_delta = (int)data.AssociativeArray["promo_levels_delta"];

		// The flag arrives as an integer: any value above zero turns the gift on, while zero or
		// less leaves the field as it was, false unless an earlier call set it.
		if ((int)data.AssociativeArray["ios_lives_gift_allowed"] > 0) 
		{
			ios_lives_gift_allowed = true;
		}


        // Server key names differ from the fields: gift_cooldown_time feeds boosterTimeLimit,
        // life_gift_cooldown_time feeds livesTimeLimit and max_gift_amount feeds boostersLimit.
        boosterTimeLimit = (int)data.AssociativeArray["gift_cooldown_time"];
        livesTimeLimit = (int)data.AssociativeArray["life_gift_cooldown_time"];
        boostersLimit = (int)data.AssociativeArray["max_gift_amount"];

        SUPPORT_EMAIL = data.AssociativeArray["SUPPORT_EMAIL"].ToString();

        FACEBOOK_PAGE_ID = data.AssociativeArray["FACEBOOK_PAGE_ID"].ToString();

        notification_title = data.AssociativeArray["notification_title"].ToString();

        notification_description = data.AssociativeArray["notification_description"].ToString();

        // Set from a constant in code, not from the server data.
        iTunes_App_ID = "YOUR_ITUNES_APP_ID";

        // Expects three comma-separated integers, e.g. "10,20,30" gives starCoins {10, 20, 30}.
        // Any other count, such as "10,20", only logs an error; a non-numeric part makes int.Parse
        // throw a FormatException.
        string starCoinsStr = data.AssociativeArray["game_starCoins"].ToString();
        string[] starCoinsArr = starCoinsStr.Split(',');
        if (starCoinsArr.Length == 3)
        {
            starCoins = new int[3];
            starCoins[0] = int.Parse(starCoinsArr[0]);
            starCoins[1] = int.Parse(starCoinsArr[1]);
            starCoins[2] = int.Parse(starCoinsArr[2]);
        }
        else
        {
            Debug.LogError("[Config] [Init] Error. game_starCoins has wrong format. [" + starCoinsStr + "]");
        }		

		// Expects comma-separated id=price pairs, e.g. "5=100,7=250" maps 5 to 100 and 7 to 250.
		// An id already in the map is skipped, so repeat Init calls neither throw on duplicates
		// nor replace earlier prices. A pair with no '=' makes the [1] index throw, and an empty
		// string yields one empty part that int.Parse rejects.
		string coinsSlashedPricesStr = data.AssociativeArray["coins_slashed_prices"].ToString();
		string[] coinsSlashedPricesArr = coinsSlashedPricesStr.Split(',');
		for (int ccsp = 0; ccsp < coinsSlashedPricesArr.Length; ccsp++)
		{
			string[] singleCoinsSlashedPrice = coinsSlashedPricesArr[ccsp].Split('=');
			int res_id = int.Parse(singleCoinsSlashedPrice[0]);
			if (!coinsSlashedPrices.ContainsKey(res_id))
			{
				coinsSlashedPrices.Add(res_id, int.Parse(singleCoinsSlashedPrice[1]));
			}
		}
    }

	/// <summary>
	/// Loads every enum-keyed clip from Resources on the first call; the Count check makes later
	/// calls return at once. Resources.Load returns null for a missing path and the as cast gives
	/// null for a non-clip asset, so such entries are stored as null rather than failing.
	/// </summary>
	public static void LoadSoundEffects()
	{
		if (allAudioClips.Count == 0)
		{
			allAudioClips[soundEffectsTypes.ui_openClosePanel] = Resources.Load("sounds/ui/openClosePanel") as AudioClip;
			allAudioClips[soundEffectsTypes.ui_select] = Resources.Load("sounds/ui/select") as AudioClip;
			allAudioClips[soundEffectsTypes.ui_collectCoin] = Resources.Load("sounds/ui/collectCoin") as AudioClip;
			allAudioClips[soundEffectsTypes.ui_prelevel_booster_select] = Resources.Load("sounds/ui/prelevel-select-booster") as AudioClip;
			allAudioClips[soundEffectsTypes.ui_start_game] = Resources.Load("sounds/ui/gameStart") as AudioClip;
			allAudioClips[soundEffectsTypes.ui_add_moves] = Resources.Load("sounds/ui/add_moves") as AudioClip;
			allAudioClips[soundEffectsTypes.ui_no_moves] = Resources.Load("sounds/ui/out_of_the_moves") as AudioClip;

			allAudioClips[soundEffectsTypes.game_break_ice] = Resources.Load("sounds/game/break_ice") as AudioClip;
			allAudioClips[soundEffectsTypes.game_lock] = Resources.Load("sounds/game/lock") as AudioClip;
			allAudioClips[soundEffectsTypes.game_create_bomb] = Resources.Load("sounds/game/create_bomb") as AudioClip;
			allAudioClips[soundEffectsTypes.game_create_hypercube] = Resources.Load("sounds/game/create_hypercube") as AudioClip;
			allAudioClips[soundEffectsTypes.game_create_star_bomb] = Resources.Load("sounds/game/create_star_bomb") as AudioClip;
			allAudioClips[soundEffectsTypes.game_buying_extra_moves] = Resources.Load("sounds/game/buying_extra_moves") as AudioClip;
			allAudioClips[soundEffectsTypes.game_charging_weapon] = Resources.Load("sounds/game/charging_weapon") as AudioClip;
			allAudioClips[soundEffectsTypes.game_flying_amulet_part] = Resources.Load("sounds/game/flying_amulet_part") as AudioClip;
			allAudioClips[soundEffectsTypes.game_match3_p1] = Resources.Load("sounds/game/match3_p1") as AudioClip;
			allAudioClips[soundEffectsTypes.game_match3_p2] = Resources.Load("sounds/game/match3_p2") as AudioClip;
			allAudioClips[soundEffectsTypes.game_match3_p3] = Resources.Load("sounds/game/match3_p3") as AudioClip;
			allAudioClips[soundEffectsTypes.game_match3_p4] = Resources.Load("sounds/game/match3_p4") as AudioClip;
			allAudioClips[soundEffectsTypes.game_match3_p5] = Resources.Load("sounds/game/match3_p5") as AudioClip;
			allAudioClips[soundEffectsTypes.game_match3_p6] = Resources.Load("sounds/game/match3_p6") as AudioClip;
			allAudioClips[soundEffectsTypes.game_hummer_booster_bomb] = Resources.Load("sounds/game/hummer_booster_bomb") as AudioClip;
			allAudioClips[soundEffectsTypes.game_hyper_cube_lightning] = Resources.Load("sounds/game/hyper_cube_lightning") as AudioClip;
			allAudioClips[soundEffectsTypes.game_level_complete] = Resources.Load("sounds/game/level_complete") as AudioClip;
			allAudioClips[soundEffectsTypes.game_level_fail] = Resources.Load("sounds/game/level_fail") as AudioClip;
			allAudioClips[soundEffectsTypes.game_monkey_bomb] = Resources.Load("sounds/game/monkey_bomb") as AudioClip;
			allAudioClips[soundEffectsTypes.game_monkey_happy] = Resources.Load("sounds/game/monkey_happy") as AudioClip;
			allAudioClips[soundEffectsTypes.game_monkey_idle] = Resources.Load("sounds/game/monkey_idle") as AudioClip;
			allAudioClips[soundEffectsTypes.game_monkey_throw_bomb] = Resources.Load("sounds/game/monkey_throw_bomb") as AudioClip;
			allAudioClips[soundEffectsTypes.game_no_match] = Resources.Load("sounds/game/no_match") as AudioClip;
			allAudioClips[soundEffectsTypes.game_select_booster] = Resources.Load("sounds/game/select_booster") as AudioClip;
			allAudioClips[soundEffectsTypes.game_swap] = Resources.Load("sounds/game/swap") as AudioClip;
			allAudioClips[soundEffectsTypes.game_touch_stone] = Resources.Load("sounds/game/touch_stone") as AudioClip;
			allAudioClips[soundEffectsTypes.game_unlock] = Resources.Load("sounds/game/unlock") as AudioClip;
			allAudioClips[soundEffectsTypes.game_use_bomb] = Resources.Load("sounds/game/use_bomb") as AudioClip;
			allAudioClips[soundEffectsTypes.game_use_dynamite] = Resources.Load("sounds/game/use_dynamite") as AudioClip;
			allAudioClips[soundEffectsTypes.game_use_hand] = Resources.Load("sounds/game/use_hand") as AudioClip;
			allAudioClips[soundEffectsTypes.game_use_hypercube] = Resources.Load("sounds/game/use_hypercube") as AudioClip;
			allAudioClips[soundEffectsTypes.game_use_star_bomb] = Resources.Load("sounds/game/use_star_bomb") as AudioClip;
			// The game_add_boosters key loads the on-board-booster-place file, whose name does not
			// match the key.
			allAudioClips[soundEffectsTypes.game_add_boosters] = Resources.Load("sounds/game/on-board-booster-place") as AudioClip;
		}
	}

}
