/*
 * The game's main controller, on the Controllers object that lives through every scene. It measures
 * the screen, starts the game (settings, language, then the game-type choice or a saved Facebook
 * session), loads the player's data through ServerController and switches scenes through the
 * loading scene. It holds the game's data (levels, locations, boosters, extras, friends), the state
 * of the level being played and finished, the settings, and the objects that register themselves
 * here (HUD buttons, lives, map, level dialog). It also runs the free-coins timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameController : MonoBehaviour
{
	private static GameController instance;
	public static bool isAlive;
	
	/// <summary>
	/// Locale saved in PlayerPrefs "language" → Localization language.
	/// </summary>
	public static Dictionary<string, string> languages = new Dictionary<string, string>()
	{
		{ "en", "en" }, { "ru", "ru" }, { "de", "de" }, { "fr", "fr" }, { "es", "es" }, { "it", "it" }
	};
	public static string localeLang = "en";
	
	public static GameController Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject go = GameObject.Find("Controllers");
				if(go != null)
				{
					instance = go.GetComponent<GameController>();
				}
			}
			return instance;
		}
	}
	
	// screen
	public float 	screenWidth;
	public float 	screenHeight;
	public float 	pixelSize = 1f;
	public float 	dialogsMulty = 1f;
	public float 	fontMulty = 1f;
	public float 	multy = 1f;
	public float 	dialogsResolution = 1f;
	public int 		fieldSize = 80;
	public bool 	sizesInited;
	
	// data
	public Dictionary<int, Level> 			levels;
	public Dictionary<int, Location> 		locations;
	public Dictionary<string, Friend> 		friends = new Dictionary<string, Friend>();
	public Dictionary<string, Booster> 		boosters;
	public Dictionary<string, Extra> 		extraCoins;
	public Dictionary<string, Extra> 		extraLives;
	public Dictionary<string, Extra> 		extraCash;
	public JSONObject 						levelsPositions;
	public DailyBonus 						dailyBonus;
	public int 								scores;
	
	// level flow
	public int 		startLevel;
	public int 		levelFinished;
	public int 		levelFinishedStars;
	public int 		levelFinishedPoints;
	public int 		levelFinishedCoins;
	public int 		levelFinishedCoinsOriginal;
	public int 		levelFinishedAdvansed;
	public int 		levelPartsToSave;
	public int 		levelPartsSaved;
	public int 		selectedBoostersCost;
	public string 	levelFinishedStatus = string.Empty;
	public bool 	maxLevelAdded;
	public bool 	addMovesBoost;
	public bool 	colorBoxBoost;
	public bool 	starBombBoost;
	public bool 	startingLevel;
	
	// scenes
	public string 	sceneName;
	public string 	loadLevelName;
	public bool 	controllerInited;
	public float 	backMapPosition = 1f;
	public int 		activeZone = 1;
	
	// settings
	public int 		sound = 1;
	public int 		music = 1;
	public float 	musicVol = 1f;
	public float 	soundVol = 1f;
	public string 	releaseVersion = "1.0";
	public int 		currentFreeCoinsTimer;
	public bool 	isFreeCoinsTimerActive;
	
	// registered objects
	[HideInInspector] public CoinsButtonManager 	coinsButton;
	[HideInInspector] public CashButtonManager 		cashButton;
	[HideInInspector] public LivesManager 			lives;
	[HideInInspector] public GiftsIconManager 		giftsIcon;
	[HideInInspector] public FacebookButtonManager 	facebookButton;
	[HideInInspector] public FirstLoaderManager 	firstLoader;
	[HideInInspector] public MusicManager 			currentMusic;
	[HideInInspector] public MapBackgroundInit 		mapBackground;
	[HideInInspector] public LevelDialog 			levelDialog;
	[HideInInspector] public GameObject 			topPanel;
	[HideInInspector] public GameObject 			gameLevelController;
	[HideInInspector] public GameObject 			jewelsController;
	
	/// <summary>
	/// Raised when the booster counts have been refreshed.
	/// </summary>
	public event EventHandler OnBoostersInited;
	
	private float lastActiveTime;
	private float freeCoinsSecond;
	
	private void Awake()
	{
		instance = this;
		isAlive = true;
	}
	
	private void OnDestroy()
	{
		isAlive = false;
	}
	
	/// <summary>
	/// Fills the size fields; until then screenHeight is 0, which callers wait on. The UI keeps
	/// one unit per screen pixel, and dialogs laid out for a 640 x 960 screen are scaled to fit.
	/// </summary>
	public float GetCurrentScreenHeight()
	{
		pixelSize = 1f;
		screenWidth = Screen.width * pixelSize;
		screenHeight = Screen.height * pixelSize;
		dialogsMulty = Mathf.Min(screenWidth / 640f, screenHeight / 960f);
		multy = dialogsMulty;
		return screenHeight;
	}
	
	/// <summary>
	/// Started once by the first scene's Loader: reads the settings and the language, then resumes
	/// a saved Facebook session or lets the player choose how to play.
	/// </summary>
	public IEnumerator Initialize()
	{
		sound = PlayerPrefs.HasKey("sound") ? PlayerPrefs.GetInt("sound") : 1;
		music = PlayerPrefs.HasKey("music") ? PlayerPrefs.GetInt("music") : 1;
		musicVol = PlayerPrefs.HasKey("musicVol") ? PlayerPrefs.GetFloat("musicVol") : 1f;
		soundVol = PlayerPrefs.HasKey("soundVol") ? PlayerPrefs.GetFloat("soundVol") : 1f;
		
		if(PlayerPrefs.HasKey("language") && languages.ContainsKey(PlayerPrefs.GetString("language")))
		{
			localeLang = PlayerPrefs.GetString("language");
			Localization.language = languages[localeLang];
		}
		
		// The scene's dialogs register themselves during its first frame.
		yield return new WaitForEndOfFrame();
		
		if(PlayerPrefs.GetInt("isFB") == 1)
		{
			DialogsController.Instance.ShowLoader(string.Empty);
			Subscribe();
			FacebookController.Instance.Initialize();
		}
		else
		{
			ShowGametypeDialog();
		}
	}
	
	private void ShowGametypeDialog()
	{
		GametypeDialog dialog = DialogsController.Instance.GetDialog("GametypeDialog") as GametypeDialog;
		DialogsController.Instance.Show(dialog.gameObject);
	}
	
	/// <summary>
	/// Loads the player's data from the server, then opens the map; when the server can't be
	/// reached, shows ConnectionProblemDialog instead.
	/// </summary>
	public void InitGame()
	{
		StartCoroutine(InitGameC());
	}
	
	private IEnumerator InitGameC()
	{
		DialogsController.Instance.ShowLoader(string.Empty);
		yield return StartCoroutine(ServerController.Instance.LoadGameData());
		
		DialogsController.Instance.HideFirstLoading();
		if(!ServerController.Instance.gameDataLoaded)
		{
			// No server: the player tries again from the dialog, which calls InitGame.
			DialogsController.Instance.HideLoading();
			DialogsParent dialog = DialogsController.Instance.GetDialog("ConnectionProblemDialog") as DialogsParent;
			DialogsController.Instance.Show(dialog.gameObject, true);
			yield break;
		}
		controllerInited = true;
		LoadLevel("MapScene");
	}
	
	/// <summary>
	/// Listens to the Facebook login started next by FacebookController.Initialize.
	/// </summary>
	public void Subscribe()
	{
		FacebookController.Instance.OnLoginSuccess -= OnFacebookLogin;
		FacebookController.Instance.OnLoginFail -= OnFacebookLoginFail;
		FacebookController.Instance.OnLoginSuccess += OnFacebookLogin;
		FacebookController.Instance.OnLoginFail += OnFacebookLoginFail;
	}
	
	private void OnFacebookLogin()
	{
		UserController.Instance.isFB = true;
		PlayerPrefs.SetInt("isFB", 1);
		PlayerPrefs.Save();
		
		if(facebookButton != null)
		{
			facebookButton.DisableButton();
		}
		
		// The data is loaded again as the Facebook player, with the friends' results.
		InitGame();
	}
	
	private void OnFacebookLoginFail()
	{
		DialogsController.Instance.HideLoading();
		
		if(!controllerInited)
		{
			ShowGametypeDialog();
		}
	}
	
	/// <summary>
	/// Shows the loader, keeps the current scene's dialogs over the switch and, after the delay,
	/// opens the loading scene, whose LoadingManager loads loadLevelName.
	/// </summary>
	public void LoadLevel(string scene, float delay = 0f)
	{
		loadLevelName = scene;
		DialogsController.Instance.ShowLoader(string.Empty);
		StartCoroutine(LoadLevelC(delay));
	}
	
	private IEnumerator LoadLevelC(float delay)
	{
		if(delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		
		DialogsController.Instance.SaveLoader();
		Application.LoadLevel("Loading");
	}
	
	public Level GetLevel(int id)
	{
		if(levels != null && levels.ContainsKey(id))
		{
			return levels[id];
		}
		return null;
	}
	
	public Location GetLocation(int id)
	{
		if(locations != null && locations.ContainsKey(id))
		{
			return locations[id];
		}
		return null;
	}
	
	public LevelIconManager GetLevelIcon(int levelId)
	{
		if(mapBackground != null && mapBackground.iconsManagers != null && mapBackground.iconsManagers.ContainsKey(levelId))
		{
			return mapBackground.iconsManagers[levelId];
		}
		return null;
	}
	
	/// <summary>
	/// The active zone is the ten-level zone of the level being played, else of the furthest one.
	/// </summary>
	public void InitZoneNum()
	{
		int level = UserController.Instance.maxLevel;
		if(UserController.Instance.currentLevel > 0)
		{
			level = UserController.Instance.currentLevel;
		}
		activeZone = Mathf.Max(1, Mathf.CeilToInt(level / 10f));
	}
	
	/// <summary>
	/// Shows what the finished level unlocked: type "booster" with the booster's name, or "camp"
	/// with the camp id.
	/// </summary>
	public void ShowUnlockPanel(string type, string value)
	{
		UnlockedItemDialog dialog = DialogsController.Instance.GetDialog("UnlockedItemDialog") as UnlockedItemDialog;
		dialog.type = type;
		dialog.value = value;
		DialogsController.Instance.AddToQueue(dialog.gameObject);
	}
	
	public void ShowTutorLevel2()
	{
		DialogsController.Instance.dialogs.prelevelTutorial.StartTutorial2map();
	}
	
	/// <summary>
	/// The friend whose score on the level just finished is the best one below the player's new
	/// score, or null. Read from the finish-level dialog, since the finish fields are cleared by
	/// the time it opens.
	/// </summary>
	public FriendScore PassedFriend()
	{
		if(levelDialog == null)
		{
			return null;
		}
		
		Level level = GetLevel(levelDialog.levelID);
		if(level == null || level.friendsOnLevel == null)
		{
			return null;
		}
		
		FriendScore passed = null;
		foreach(Friend friend in level.friendsOnLevel)
		{
			if(friend.me || friend.score == null || !friend.score.ContainsKey(level.id))
			{
				continue;
			}
			
			int score = friend.score[level.id];
			if(score < levelDialog.points && (passed == null || score > passed.score))
			{
				passed = new FriendScore();
				passed.friend = friend;
				passed.score = score;
			}
		}
		return passed;
	}
	
	public void ShowPassLevelDialog(FriendScore passedFriend)
	{
		Friend me = null;
		if(friends.ContainsKey(UserController.Instance.fbID))
		{
			me = friends[UserController.Instance.fbID];
		}
		else
		{
			me = new Friend(UserController.Instance.fbID, UserController.Instance.fbNAME);
			me.me = true;
		}
		
		PassFriendDialog dialog = DialogsController.Instance.GetDialog("PassFriendDialog") as PassFriendDialog;
		dialog.levelNum = levelDialog.levelID;
		dialog.friend1 = new FriendScore();
		dialog.friend1.friend = me;
		dialog.friend1.score = levelDialog.points;
		dialog.friend2 = passedFriend;
		DialogsController.Instance.AddToQueue(dialog.gameObject);
	}
	
	/// <summary>
	/// Trophy item N belongs to camp N, which opens once its ten levels are passed.
	/// </summary>
	public bool IsTrophiesItemOpen(int item)
	{
		return UserController.Instance.maxLevel > item * 10;
	}
	
	/// <summary>
	/// Seconds of the wall clock, so times saved with it hold across restarts.
	/// </summary>
	public int GetTime()
	{
		return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
	}
	
	public void OnBoostersInitedFake()
	{
		if(OnBoostersInited != null)
		{
			OnBoostersInited();
		}
	}
	
	public void UserActive()
	{
		lastActiveTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Counts the free-coins timer down by the second; when it runs out on the map with no dialog
	/// open, the free coins dialog opens and the timer starts again.
	/// </summary>
	private void Update()
	{
		if(!isFreeCoinsTimerActive || !controllerInited)
		{
			return;
		}
		
		freeCoinsSecond += Time.deltaTime;
		while(freeCoinsSecond >= 1f)
		{
			freeCoinsSecond -= 1f;
			if(currentFreeCoinsTimer > 0)
			{
				currentFreeCoinsTimer--;
			}
		}
		
		if(currentFreeCoinsTimer <= 0 && sceneName == "map" && DialogsController.Instance.OpenedDialogs == 0)
		{
			currentFreeCoinsTimer = Config.free_coins_timer;
			FreeCoinsDialog dialog = DialogsController.Instance.GetDialog("FreeCoinsDialog") as FreeCoinsDialog;
			DialogsController.Instance.Show(dialog.gameObject);
		}
	}
}
