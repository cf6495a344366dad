/*
 * Drives the HUD lives widget from the lives and timer fields of UserController. Start registers
 * the widget with GameController and shows the stored count. Two frames later, Init picks one of
 * three states: a regeneration countdown (lives below max, no unlimited time), an unlimited-lives
 * countdown, or a full, idle state. Update ticks the active countdown at most once every
 * counterUpdateDelta seconds. It writes unlimited time back into UserController and asks the
 * server to refresh lives when a regeneration timer runs out. Holding the widget longer than
 * touchTime shows a tooltip; a short click opens the buy-lives dialog.
 */
using UnityEngine;
using System.Collections;

public class LivesManager : MonoBehaviour
{

    public UILabel counter;
    public UILabel unlimTitle;
    public UILabel timerTitle;
    public UILocalize unlimLocalize;

    public UISprite heartSprite;
    public UISprite plusSprite;

    public UISprite backgroundSprite;

    public GameObject timerCounter;
    public UILabel timerCounterText;

    public TooltipManager tooltip;

    /// <summary>
    /// Press length in seconds that separates a tap from a long press; it is used both for the
    /// tooltip and to ignore the click that follows a long press.
    /// </summary>
    private float touchTime = 0.4f;

    /// <summary>
    /// Vector3.zero marks the base size and position as not yet captured; Init records them on its
    /// first run.
    /// </summary>
    private Vector3 baseSize = Vector3.zero;
    private Vector3 basePosition = Vector3.zero;

    [HideInInspector]
    public bool isUnlim =  false;
    /// <summary>
    /// Time.time at which the current press began, or 0 when no press is active.
    /// </summary>
    private float touchStarted = 0;

    private bool specialTooltipShowed = false;
    private bool longTouch = false;

    private bool needCounter = false;
    private float startTime = 0;
    private float counterUpdateDelta = 0;
    private float counterLastUpdate = 0;

    void Start()
    {
        GameController.Instance.lives = this;



        unlimLocalize.enabled = false;
        needCounter = false;
        counterUpdateDelta = 0.3f;

        counter.text = UserController.Instance.lives.ToString();
        counter.MakePixelPerfect();
        StartCoroutine(InitDelay());

        ServerController.Instance.RefreshLives();
    }

    IEnumerator InitDelay()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Init();
    }

    public void Init()
    {
        if (baseSize == Vector3.zero)
        {
            baseSize = backgroundSprite.transform.localScale;
            basePosition = backgroundSprite.transform.localPosition;
        }

        isUnlim = false;
        needCounter = false;

        NGUITools.SetActive(timerCounter, true);

        counter.text = UserController.Instance.lives.ToString();

        heartSprite.spriteName = "hud_lives";

        if (UserController.Instance.lives < UserController.Instance.maxLives && UserController.Instance.unlimTimeLeft <= 0)
        {
            needCounter = true;

            // Backdating startTime by the time already elapsed makes Update show the right
            // remaining time. With lifeTimeDelta 1800 and lifeTimeLeft 600, startTime is now minus
            // 1200, so the first tick shows 1800 − 1200 = 600 s, i.e. "10:00".
            startTime = Time.realtimeSinceStartup - (UserController.Instance.lifeTimeDelta - UserController.Instance.lifeTimeLeft);
            // Putting the last update more than one interval in the past makes the first Update
            // tick happen at once.
            counterLastUpdate = Time.time - counterUpdateDelta - 1;

            NGUITools.SetActive(timerCounter, true);
            timerCounterText.text = string.Empty;
            unlimTitle.enabled = false;

        }
        else
        {
            needCounter = false;
            
            timerCounterText.text = "-";

            if (UserController.Instance.unlimTimeLeft > 0)
			{
                // Unlimited mode pins the stored lives at maxLives while it lasts.
                UserController.Instance.lives = UserController.Instance.maxLives;
				isUnlim = true;
				unlimTitle.enabled = true;
				needCounter = true;
				startTime = Time.realtimeSinceStartup;
				counterLastUpdate = Time.time - counterUpdateDelta - 1;
				
				NGUITools.SetActive(timerCounter, false);
            }
            else
			{
				unlimTitle.enabled = false;
			}
        }
        
        // The timer title is kept 35 scaled units narrower than the background, e.g. 200 − 35 × 1
        // = 165.
        timerTitle.width = Mathf.RoundToInt(backgroundSprite.width - 35 * GameController.Instance.dialogsMulty);
    
        heartSprite.MakePixelPerfect();

        transform.localScale = new Vector3(1.2f, 1.2f, 1);
    }

    public void UseOne()
    {
        // Display only: the shown count drops by one, but UserController.lives is not changed.
        counter.text = (UserController.Instance.lives - 1).ToString();
    }
    
    void Update()
    {
        if (needCounter)
        {
            if (Time.time - counterLastUpdate > counterUpdateDelta)
            {
                if (isUnlim)
                {
                    // The realtime elapsed since the previous tick is subtracted from the shared
                    // unlimited time, and startTime is reset so each second is counted once.
                    UserController.Instance.unlimTimeLeft -= (Time.realtimeSinceStartup - startTime);
                    startTime = Time.realtimeSinceStartup;
                    
                    // When unlimited time runs out, Init runs again two frames later and picks the
                    // countdown or idle state from the current lives.
                    if (UserController.Instance.unlimTimeLeft <= 0)
                    {
                        isUnlim = false;
						unlimLocalize.enabled = false;
                        StartCoroutine(InitDelay());
                    }
                    else
                    {
                        ShowUnlimCounter();
                        // Forces the next frame to tick again, but counterLastUpdate = Time.time below the
                        // block then overwrites this with the current time.
                        counterLastUpdate = Time.time - counterUpdateDelta;
                    }
                }
                else
                {
                    // Remaining seconds are split into M:SS with the seconds zero-padded, so 605
                    // shows "10:05".
                    int timerTime = (int)(UserController.Instance.lifeTimeDelta - (Time.realtimeSinceStartup - startTime));

                    int minutes = timerTime / 60;
                    int seconds = timerTime - minutes * 60;

                    string secondStr = seconds.ToString();
                    if (secondStr.Length == 1) 
					{
						secondStr = "0" + secondStr;
					}

                    timerCounterText.text = minutes.ToString() + ":" + secondStr;

                    // At zero the countdown stops, the timer is hidden and the server is asked for
                    // fresh lives.
                    if (timerTime <= 0)
                    {
                        ServerController.Instance.RefreshLives();

                        needCounter = false;
                        NGUITools.SetActive(timerCounter, false);
                        timerCounterText.text = string.Empty;
                    }
				}

                counterLastUpdate = Time.time;
            }
        }

		// The tooltip appears once a press has lasted longer than touchTime while the tooltip
		// panel is not already showing; it is placed at an offset of (60, −40) scaled by
		// dialogsMulty.
		if ( (this.touchStarted > 0) && (!this.tooltip.panel.enabled) && (Time.time - this.touchStarted > touchTime) )
        {
            UDebug.Log("show tootltip | this.touchStarted = " + this.touchStarted);
             
                
            tooltip.SetText("life_icon", new string[]{}, string.Empty, string.Empty);
            tooltip.Show(transform.localPosition + new Vector3(60, -40, 0) * GameController.Instance.dialogsMulty, "bottom", 2.5f);



            return;
        }
    }

    void OnPress(bool isDown)
    {
        if (isDown)
        {
            touchStarted = Time.time;
        }
        else
        {
			// The release classifies the press; OnClick reads longTouch and ignores the click when
			// the press was long.
			if (Time.time - touchStarted > touchTime) 
			{
				longTouch = true;
			} 
			else 
			{
				longTouch = false;
			}
            
            touchStarted = 0;
        }
    }

    void OnClick()
    {
        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
        GameController.Instance.UserActive();

        // Clicks do nothing while any dialog is open.
        if (DialogsController.Instance.OpenedDialogs > 0) return;
        
		if (longTouch) return;

        specialTooltipShowed = false;
        tooltip.Hide();

        BuyLivesDialog buyLivesDialog = DialogsController.Instance.GetBuyExtraLivesDialog();
        DialogsController.Instance.Show(buyLivesDialog.gameObject, false, true);
    }


    private void ShowUnlimCounter()
    {
        if (!unlimLocalize.enabled)
        {
            unlimLocalize.enabled = true;
        }
        
        // At zero or below, the counter and the unlimited title are cleared and no time is shown.
        if (UserController.Instance.unlimTimeLeft <= 0)
        {
			counter.text = string.Empty;
			unlimTitle.enabled = false;
			return;
        }

        string currVal = string.Empty;
        if (unlimLocalize.values.Length > 0)
        {
           currVal = unlimLocalize.values[0]; 
        }

        // Above one day only whole days are shown, rounded to the nearest: 180000 s is 2.08 days
        // and shows 2.
        if (UserController.Instance.unlimTimeLeft / 86400 >= 1)
        {
            counter.text = string.Empty;
            unlimLocalize.values = new string[] { Mathf.RoundToInt(UserController.Instance.unlimTimeLeft / 86400).ToString() };
            unlimLocalize.key = "text_daysLeft";
            
        }
        else if (UserController.Instance.unlimTimeLeft / 3600 >= 1)
        {
            counter.text = string.Empty;
			// Between one hour and one day the time is H:MM:SS. For example, 3725 s gives 62
			// minutes, which splits into 1 hour and 2 minutes, leaving 5 seconds: "1:02:05".
			int timerTime = (int)UserController.Instance.unlimTimeLeft;
			
			int minutes = timerTime / 60;
			int hours = minutes / 60;
			minutes = minutes - hours * 60;

			int seconds = timerTime - minutes * 60 - hours * 3600;
			
			string minutesStr = minutes.ToString();
			if (minutesStr.Length == 1) 
			{
				minutesStr ="0" + minutesStr;
			}
			string secondStr = seconds.ToString();
			if (secondStr.Length == 1) 
			{
				secondStr = "0" + secondStr;
			}

			unlimLocalize.values= new string[]{hours.ToString() + ":" + minutesStr + ":" + secondStr};
            unlimLocalize.key = "text_timeLeft";
        }
        else
        {
            counter.text = string.Empty;
			// Under an hour the time is M:SS, so 125 s shows "2:05".
			int timerTime = (int)UserController.Instance.unlimTimeLeft;
			
			int minutes = timerTime / 60;
			int seconds = timerTime - minutes * 60;
			
			string secondStr = seconds.ToString();
			if (secondStr.Length == 1) 
			{
				secondStr = "0" + secondStr;
			}

			unlimLocalize.values= new string[]{minutes.ToString() + ":" + secondStr};
            unlimLocalize.key = "text_timeLeft";
            unlimLocalize.Localize();

            currVal = unlimLocalize.values[0]; 
		}

        if (unlimLocalize.values[0] != currVal)
        {
			unlimLocalize.Localize();
		}


        // Localize applies the current key and values to the label.
        unlimLocalize.Localize();
	}
}
