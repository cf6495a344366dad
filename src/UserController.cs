/*
 * The player's profile as the game server last sent it: coins, cash, lives and the refill timer,
 * progress and the login. ServerController keeps it in step with every answer. Coins also updates
 * every coins counter on screen, and Cash the HUD's once it has registered on GameController.
 */
using UnityEngine;

public class UserController : MonoBehaviour
{
	public static UserController Instance;

	public int lives;
	public int maxLives;
	public int lifeTimeLeft;	// seconds to the next life
	public int lifeTimeDelta;	// seconds one life takes to refill
	public float unlimTimeLeft;	// seconds of unlimited lives left

	public int maxLevel;
	public int currentLevel;
	public int finishedLevel;

	public bool isFB;
	public string fbID = "";
	public string fbNAME = "";
	public string mobileID;

	private int _coins;
	private int _cash;

	public int Coins
	{
		get
		{
			return _coins;
		}
		set
		{
			_coins = value;
			// Every shown counter follows: the top panel's and an open dialog's own.
			foreach (CoinsButtonManager counter in FindObjectsOfType<CoinsButtonManager>())
			{
				counter.Counter = value;
			}
		}
	}

	public int Cash
	{
		get
		{
			return _cash;
		}
		set
		{
			_cash = value;
			if (GameController.Instance != null && GameController.Instance.cashButton != null)
			{
				GameController.Instance.cashButton.Counter = value;
			}
		}
	}

	void Awake()
	{
		Instance = this;
		// The guest id is made once and kept, so a guest keeps the same profile on the server.
		mobileID = PlayerPrefs.GetString("mobileID");
		if (string.IsNullOrEmpty(mobileID))
		{
			mobileID = System.Guid.NewGuid().ToString();
			PlayerPrefs.SetString("mobileID", mobileID);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// The id the server knows the player by.
	/// </summary>
	public string PlayerId
	{
		get
		{
			return isFB ? fbID : mobileID;
		}
	}
}
