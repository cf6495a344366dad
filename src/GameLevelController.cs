/*
 * Runs one level from start to exit. StartLevel reads the chosen level's layout, moves, colour
 * count, key type and star thresholds from the game controller and hands them to the jewel and
 * points managers. A level ends either through DoLevelFinish, which judges the result, plays the
 * finish animation and calls GoToMap four seconds later, or through ExitLevel, which logs a quit;
 * both paths reach FinishLevel. FinishLevel copies the results into the game controller, raises
 * stars, top score and progress on success, saves, destroys the jewel controller and loads the
 * next scene. Tutorials opens a tutorial panel on certain early levels.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameLevelController : MonoBehaviour
{
	#region Singletone
	private static GameLevelController instance;

	/// <summary>
	/// Created lazily on first access: a new game object gets this component and is registered with
	/// the game controller, while its playArea, counters and tutorialsManager stay unset here.
	/// </summary>
	public static GameLevelController Instance{get{
			if(instance == null)
			{
				GameObject go = new GameObject();
				instance = go.AddComponent<GameLevelController>();
				go.name = "GameLevelController";

				GameController.Instance.gameLevelController = go;
			}
			return instance;
		}}
	#endregion

	[HideInInspector]
	public PlayArea playArea;
	[HideInInspector]
	public MovesCounterManager movesCounter;
	[HideInInspector]
	public PointsCounterManager pointsCounter;
	[HideInInspector]
	public OnDemandBoostersManager onDemandBoosters;

	public int fieldSize;
	public bool touchAllowed;
	public float generationTimeDelta;
	
	public bool backgroundInited;
	
	[HideInInspector]
	public TutorialPanelManager tutorialsManager;
	/// <summary>
	/// Stays -1 until StartLevel copies the level's move count.
	/// </summary>
	public int movesLeft = -1;
	public int movesLeftForStats;
	public bool isBuyer;

	//level keys
	public int keyType;
	/// <summary>
	/// keyParts is raised by Jewel.InitAmuletJewel for every amulet piece made, and
	/// keyPartsCollected is compared with it when the level ends, so success needs every part
	/// collected.
	/// </summary>
	public int keyParts;
	public int keyPartsCollected;

	public int gems;
    public int levelId;
	public bool tutorialMode;
	[HideInInspector]
	public bool inited = false;

	[HideInInspector]
	public int levelScores = 0;
	[HideInInspector]
	public bool addMovesGiftUsed = false;

	/// <summary>
	/// Tutorials run only while this is false; StartLevel clears it.
	/// </summary>
	private bool restored = false;

	private int touchCounter = 0;

	/// <summary>
	/// Set by DoLevelFinish or ExitLevel and read by FinishLevel to choose the success or fail
	/// branch.
	/// </summary>
	private bool levelCleared;

	public void StartLevel()
	{
		UDebug.Log("Enter point", gameObject);

        fieldSize = GameController.Instance.fieldSize;
		isBuyer = false;
		
		// Both key counters are zeroed before JewelsController.Init builds the board, so counts
		// from a previous level do not carry over.
		Instance.keyParts = 0;
		Instance.keyPartsCollected = 0;
		
		UDebug.Log("fieldSize = "+fieldSize);

		levelId = GameController.Instance.startLevel;

		// Any start level below 1 falls back to level 1.
		if(levelId < 1)
		{
			UDebug.LogError("LevelId not found in GameLevelController -> StartLevel. Used [1]");
			levelId = 1;
		}

		string layout = string.Empty;
		string layoutTutor = string.Empty;

		
		if(GameController.Instance.levels != null)
		{
			if(GameController.Instance.levels.ContainsKey(levelId))
			{
				layout = GameController.Instance.levels[levelId].layout;
				layoutTutor = GameController.Instance.levels[levelId].layoutTutor;
			}
		}
	
		// The key name is lowercased and "key" removed before parsing, so "Key3" becomes "3" and
		// gives keyType 3; a name with nothing numeric left makes int.Parse throw.
		keyType = int.Parse(GameController.Instance.levels[levelId].key.ToLower().Replace("key", string.Empty));

		Instance.playArea.amuletManager.Init();

		movesLeft = GameController.Instance.levels[levelId].moves;
		gems = GameController.Instance.levels[levelId].gemsNo;

		levelScores = 0;

		restored = false;

		// With an empty layout the method stops here, so the board, star thresholds and points
		// counter are not initialised and the finish status is not cleared.
		if(string.IsNullOrEmpty(layout)) 
		{
			UnityEngine.Debug.LogError("[StartLevel] Cannot load level data");
			return;
		}

		// Only boosters the game controller has switched on are logged, each looked up by its enum
		// name as a string key.
		List<Booster> boostersInGame = new List<Booster>();
		if(GameController.Instance.addMovesBoost) boostersInGame.Add(GameController.Instance.boosters[Boosters.addmoves.ToString()]);
		if(GameController.Instance.colorBoxBoost) boostersInGame.Add(GameController.Instance.boosters[Boosters.colorbox.ToString()]);
		if(GameController.Instance.starBombBoost) boostersInGame.Add(GameController.Instance.boosters[Boosters.starbomb.ToString()]);

		StatsController.Instance.log_level_start(levelId, boostersInGame);

		JewelsController.Instance.Init(layout, layoutTutor);

		// The stars array needs at least three entries; thresholds are copied before
		// pointsCounter.Init so it starts with this level's values.
		Instance.pointsCounter.maxScore = GameController.Instance.levels[levelId].maxScore;
		Instance.pointsCounter.star1 = GameController.Instance.levels[levelId].stars[0];
		Instance.pointsCounter.star2 = GameController.Instance.levels[levelId].stars[1];
		Instance.pointsCounter.star3 = GameController.Instance.levels[levelId].stars[2];
		
		// init points
		pointsCounter.Init();

        // Clears the previous level's "success" or "fail" so it is not read during this level.
        GameController.Instance.levelFinishedStatus = string.Empty;
	}

	public void DoLevelFinish()
		{

		// Both layers fade to alpha 0 over 0.4 s, and the board holder is also deactivated at
		// once.
		TweenAlpha.Begin(Instance.playArea.fieldsHolder.gameObject, 0.4f, 0f);
		TweenAlpha.Begin(Instance.playArea.gameObject, 0.4f, 0f);
		NGUITools.SetActive(Instance.playArea.fieldsHolder.gameObject, false);
		
		levelCleared = false;

		// Success needs the score to reach the first star threshold and all key parts collected.
		// Example: stars[0] = 1000, score 1200, keyParts 2 and 2 collected clears the level; with
		// 1 collected it fails despite the score. A level with no amulets has 0 == 0 and passes
		// the key test.
		if(levelScores >= GameController.Instance.levels[levelId].stars[0]
		   && keyParts == keyPartsCollected
		   )
		{
			levelCleared = true;
			StatsController.Instance.log_succes_level(levelId, Instance.pointsCounter.currentStars, levelScores, movesLeftForStats, isBuyer);
		}
		else
        {
            GameController.Instance.levelFinishedStatus = "fail";
            StatsController.Instance.log_fail_level(levelId, "endMovesOut");
        }
		
		// GoToMap is started by name through Invoke after 4 s, so renaming it breaks the call
		// without a compile error.
		DialogsController.Instance.dialogs.finishLevelAnimationManager.Show(levelCleared);
		Invoke("GoToMap", 4f);
	}

	public void GoToMap()
	{
        // Each link is checked before the finish animation object is destroyed, so a missing
        // dialog does not stop FinishLevel from running.
        if(DialogsController.Instance.dialogs != null && DialogsController.Instance.dialogs.finishLevelAnimationManager != null && DialogsController.Instance.dialogs.finishLevelAnimationManager.gameObject != null)
        {
			Destroy(DialogsController.Instance.dialogs.finishLevelAnimationManager.gameObject);
        }

		FinishLevel();
	}

    public void ExitLevel()
    {
        // A quit is always logged as a fail with no finish animation, and FinishLevel follows
        // after 1.5 s with levelCleared false.
        StatsController.Instance.log_fail_level(Instance.levelId, "endExit");

        TweenAlpha.Begin(Instance.playArea.fieldsHolder.gameObject, 0.4f, 0f);
        TweenAlpha.Begin(Instance.playArea.gameObject, 0.4f, 0f);
        NGUITools.SetActive(Instance.playArea.fieldsHolder.gameObject, false);
        levelCleared = false;

        Invoke("FinishLevel", 1.5F);
    }

	public void FinishLevel()
	{
        // currentLevel is first set to the finished level; the success branch may move it one
        // level ahead.
        GameController.Instance.levelFinished = levelId;
		UserController.Instance.currentLevel = GameController.Instance.levelFinished;

        GameController.Instance.levelFinishedStars = Instance.pointsCounter.currentStars;
        GameController.Instance.levelFinishedPoints = levelScores;

		// The number of key parts on the board and the number collected are both handed on with
		// the results.
		GameController.Instance.levelPartsToSave = keyParts;
		GameController.Instance.levelPartsSaved = keyPartsCollected;

		GameController.Instance.levelFinishedAdvansed = 0;
		
		if(levelCleared)
		{
			GameController.Instance.levelFinishedStatus = "success";
            // On success the next level is unlocked, but only if the levels table contains it.
            if (GameController.Instance.levels.ContainsKey(GameController.Instance.levelFinished + 1))
            {
                GameController.Instance.levels[GameController.Instance.levelFinished + 1].isOpen = true;
            }

            // On success the coin value passed to SaveLevelResults is 0, and the earlier value is
            // kept in levelFinishedCoinsOriginal.
            GameController.Instance.levelFinishedCoinsOriginal = GameController.Instance.levelFinishedCoins;
            GameController.Instance.levelFinishedCoins = 0;

            //user levelStats
            if (GameController.Instance.levels[GameController.Instance.levelFinished].userStars < GameController.Instance.levelFinishedStars)
            {
                GameController.Instance.levels[GameController.Instance.levelFinished].userStars = GameController.Instance.levelFinishedStars;
            }

            if (GameController.Instance.levels[GameController.Instance.levelFinished].userTopScore < GameController.Instance.levelFinishedPoints)
            {
                GameController.Instance.levels[GameController.Instance.levelFinished].userTopScore = GameController.Instance.levelFinishedPoints;
            }
			// currentLevel equals levelFinished at this point, so the test always passes when a
			// next level exists. Example: finishing level 7 with level 8 present moves
			// currentLevel to 8.
			if(GameController.Instance.levels.ContainsKey(GameController.Instance.levelFinished+1))
			{
				if(GameController.Instance.levelFinished + 1 > UserController.Instance.currentLevel)
				{
					UserController.Instance.currentLevel++;
				}
			}

            if (GameController.Instance.levels.ContainsKey(GameController.Instance.levelFinished + 1))
            {
                // maxLevel rises only when the next level lies beyond the furthest one reached,
                // and maxLevelAdded records that it did.
                if (GameController.Instance.levelFinished + 1 > UserController.Instance.maxLevel)
                {
                    UserController.Instance.maxLevel = GameController.Instance.levelFinished + 1;
                    GameController.Instance.maxLevelAdded = true;
                }
            }
		}
		else
		{
			GameController.Instance.levelFinishedStatus = "fail";
		}
        
		// Saved on both outcomes; on failure the coin value is whatever levelFinishedCoins already
		// held.
		ServerController.Instance.SaveLevelResults(GameController.Instance.levelFinished, 
		                                           GameController.Instance.levelFinishedPoints,
		                                           GameController.Instance.levelFinishedStars,
		                                           levelCleared,
		                                           GameController.Instance.levelFinishedCoins,
		                                           0,
		                                           0);
				
		PlayerPrefs.SetInt("levelSaved", 0);	
		GameController.Instance.currentMusic.Stop();

		// The jewel controller's object is destroyed before the scene change, so the next level
		// starts from a new one.
		Destroy(JewelsController.Instance.gameObject);

		// After a win, every level that is a multiple of Config.promo_levels_delta goes to the
		// Promo scene. Example: with a delta of 5, level 10 loads Promo after 0.2 s and level 11
		// loads MapScene after 1 s. A delta of 0 throws DivideByZeroException.
		if(GameController.Instance.levelFinishedStatus == "success" && GameController.Instance.levelFinished % Config.promo_levels_delta == 0)
		{
			GameController.Instance.LoadLevel("Promo", 0.2F);
		}
		else
		{
			GameController.Instance.LoadLevel("MapScene", 1F);
		}
	}

	/// <summary>
	/// Waits 0.5 s, then for levels 1, 2, 3, 4, 5, 7, 8, 10, 11, 13, 15, 19, 21, 23, 26, 29 and 31
	/// turns off hints, activates the panel with its UIPanel disabled, starts that level's tutorial
	/// coroutine and enables the panel 0.3 s later, so nothing is drawn during the tutorial's first
	/// 0.3 s. At most one block matches a given level.
	/// </summary>
	public System.Collections.IEnumerator Tutorials()
	{
		yield return new WaitForSeconds(0.5F);

		UDebug.Log("<--------------- tutorials start | this.levelId = "+levelId.ToString()+" | this.restored = "+restored.ToString());

		if(!restored && levelId == 1)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);

			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;

			StartCoroutine(tutorialsManager.StartTutorial1());
			
			yield return new WaitForSeconds(0.3F);

			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}

		if(!restored && levelId == 2)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;
			
			StartCoroutine(tutorialsManager.StartTutorial2());			
			yield return new WaitForSeconds(0.3F);
			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}
        if(!restored && levelId == 3)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;

			StartCoroutine(tutorialsManager.StartTutorial3());		
			yield return new WaitForSeconds(0.3F);
			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}
		if(!restored && levelId == 4)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;

			StartCoroutine(tutorialsManager.StartTutorial4());		
			yield return new WaitForSeconds(0.3F);	
			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}
		if(!restored && levelId == 5)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;
			
			StartCoroutine(tutorialsManager.StartTutorial5());
			yield return new WaitForSeconds(0.3F);
			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}
		if(!restored && levelId == 7)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;
			
			StartCoroutine(tutorialsManager.StartTutorial7());
			yield return new WaitForSeconds(0.3F);
			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}

		if(!restored && levelId == 8)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;

			StartCoroutine(tutorialsManager.StartTutorial8());
			yield return new WaitForSeconds(0.3F);
			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}

		if(!restored && levelId == 10)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;

			StartCoroutine(tutorialsManager.StartTutorial10());
			yield return new WaitForSeconds(0.3F);
			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}

		if(!restored && levelId == 11)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;

			StartCoroutine(tutorialsManager.StartTutorial11());
			yield return new WaitForSeconds(0.3F);
			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}

		if(!restored && levelId == 13)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;
			
			StartCoroutine(tutorialsManager.StartTutorial13());
			yield return new WaitForSeconds(0.3F);
			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}

		if(!restored && levelId == 15)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;
			
			StartCoroutine(tutorialsManager.StartTutorial15());
			yield return new WaitForSeconds(0.3F);
			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}

		if(!restored && levelId == 19)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;
			
			StartCoroutine(tutorialsManager.StartTutorial19());
			yield return new WaitForSeconds(0.3F);
			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}
		
		if(!restored && levelId == 21)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;

			StartCoroutine(tutorialsManager.StartTutorial21());
			yield return new WaitForSeconds(0.3F);
			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}

		if(!restored && levelId == 23)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;

			StartCoroutine(tutorialsManager.StartTutorial23());
			yield return new WaitForSeconds(0.3F);
			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}

		if(!restored && levelId == 26)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;

			StartCoroutine(tutorialsManager.StartTutorial26());
			yield return new WaitForSeconds(0.3F);
			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}

		if(!restored && levelId == 29)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;
			
			StartCoroutine(tutorialsManager.StartTutorial29());
			yield return new WaitForSeconds(0.3F);
			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}

		if(!restored && levelId == 31)
		{
			JewelsController.Instance.hintAllowed = false;
			NGUITools.SetActive(tutorialsManager.gameObject, true);			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = false;
			
			StartCoroutine(tutorialsManager.StartTutorial31());
			yield return new WaitForSeconds(0.3F);
			
			tutorialsManager.gameObject.GetComponent<UIPanel>().enabled = true;
		}


		// An active panel is deactivated and reactivated across two frame ends, the same cycle
		// ResetTutorialDo runs for any object.
		if(tutorialsManager.gameObject.activeInHierarchy)
		{
			yield return new WaitForEndOfFrame();
			NGUITools.SetActive(tutorialsManager.gameObject, false);
			yield return new WaitForEndOfFrame();
			NGUITools.SetActive(tutorialsManager.gameObject, true);
		}
	}

	/// <summary>
	/// Gives other objects a plain call that runs the off-and-on cycle as a coroutine on this
	/// component.
	/// </summary>
	public void ResetTutorial(GameObject go)
	{
	    StartCoroutine(ResetTutorialDo(go));
	}



	private System.Collections.IEnumerator ResetTutorialDo(GameObject go)
	{
		UDebug.LogWarning(string.Empty);
		yield return new WaitForEndOfFrame();
		
		NGUITools.SetActive(go, false);
		yield return new WaitForEndOfFrame();
		NGUITools.SetActive(go, true);
	}
	
	/// <summary>
	/// inited stays false until the given delay has passed.
	/// </summary>
	public System.Collections.IEnumerator InitDelta(float time)
	{
		yield return new WaitForSeconds(time);
		inited = true;
	}


	/// <summary>
	/// Pays coins only for stars beyond the stored best, treating starCoins as cumulative totals
	/// for one, two and three stars. With starCoins of 10, 20 and 30, going from 1 to 3 stars gives
	/// 30 − 10 = 20, going from 0 to 3 gives 30, and an equal or lower result gives 0. The result
	/// depends on reading userStars before FinishLevel raises it.
	/// </summary>
	private int CalcFinishCoins()
	{
        if (GameController.Instance.levels[GameController.Instance.levelFinished].userStars >= GameController.Instance.levelFinishedStars)
        {
            return 0;
        }
		if(GameController.Instance.levelFinishedStars - GameController.Instance.levels[GameController.Instance.levelFinished].userStars == 3) 
		{
			return Config.starCoins[2];
		}
		if(GameController.Instance.levelFinishedStars - GameController.Instance.levels[GameController.Instance.levelFinished].userStars > 0)
		{
			if(GameController.Instance.levelFinishedStars == 3 && GameController.Instance.levels[GameController.Instance.levelFinished].userStars == 1)
			{
				return Config.starCoins[2] - Config.starCoins[0];
			}
			if(GameController.Instance.levelFinishedStars == 3 && GameController.Instance.levels[GameController.Instance.levelFinished].userStars == 2)
			{
				return Config.starCoins[2] - Config.starCoins[1];
			}
			if(GameController.Instance.levelFinishedStars == 2 && GameController.Instance.levels[GameController.Instance.levelFinished].userStars == 1)
			{
				return Config.starCoins[1] - Config.starCoins[0];
			}
			if(GameController.Instance.levelFinishedStars == 2 && GameController.Instance.levels[GameController.Instance.levelFinished].userStars == 0)
			{
				return Config.starCoins[1];
			}
			if(GameController.Instance.levelFinishedStars == 1 && GameController.Instance.levels[GameController.Instance.levelFinished].userStars == 0)
			{
				return Config.starCoins[0];
			}
		}
		
		return 0;
	}
	
	private void Start()
	{
		// Restores normal time, since Invoke delays and WaitForSeconds here run on scaled time and
		// would stall if a previous scene left it at 0.
		Time.timeScale = 1;
	}
}
