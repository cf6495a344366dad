/*
 * Shows the pending gift count on an icon and, on tap, opens the gifts dialog for Facebook users
 * or a Facebook login dialog otherwise. Start registers the icon with GameController and positions
 * the count label three frames later. Update refreshes the count every 5 seconds and asks Facebook
 * for gifts every 50 seconds when a Facebook ID exists. A press held past 0.4 seconds shows a
 * tooltip, and OnClick does nothing when OnPress has marked that release as a long touch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class GiftsIconManager : MonoBehaviour {
   
    public UILabel num;
    private float counterUpdateDelta = 5;
    private float lastCounterUpdate = 0;

    private float giftsUpdateDelta = 50;
    private float lastGiftsUpdate = 0;

    public TooltipManager tooltip;
    /// <summary>
    /// Time.time when the current press began, or 0 when nothing is held; Update reads it to decide
    /// whether to show the tooltip.
    /// </summary>
    private float touchStarted = 0;
    private float touchTime = 0.4f;
    private bool specialTooltipShowed = false;

    private bool longTouch = false;

    public void SetCount(int count)
    {
        // Zero or negative counts hide the label entirely rather than showing 0.
        if (count < 1)
        {
            NGUITools.SetActive(num.gameObject, false);
            return;
        }
        NGUITools.SetActive(num.gameObject, true);
        num.text = count.ToString();                
    }    

    // Use this for initialization
    void Start()
    {
        GameController.Instance.giftsIcon = this;
        StartCoroutine(InitDelay());
        lastCounterUpdate = Time.time;
        lastGiftsUpdate = Time.time;        
    }

    private System.Collections.IEnumerator InitDelay()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // The offset scales with dialogsMulty except for depth: at 2 it becomes (32, -26) with z
        // reset to -1.
        Vector3 pos = new Vector3(16, -13, -1) * GameController.Instance.dialogsMulty;
        pos.z = -1;
        num.transform.localPosition = pos;
        InitCounter();
    }

    private void InitCounter()
    {
        if (GiftsController.Instance.gifts != null)
        {
            SetCount(GiftsController.Instance.gifts.Count);

            return;
        }
        SetCount(0);
    }
    
    void OnPress(bool isDown)
    {
        if (isDown == true)
        {
            touchStarted = Time.time;
            return;
        }
        if ((Time.time - touchStarted) > touchTime)
        {
            longTouch = true;
        }
        else
        {
            longTouch = false;
        }
        touchStarted = 0;


    }
    void OnClick()
    {
        GameController.Instance.UserActive();        
        if (longTouch == true)
        {
            return;
        }
        tooltip.Hide();
        NGUITools.SetActive(tooltip.gameObject, false);

        if (UserController.Instance.isFB)
        {
            GiftsDialog dialog = DialogsController.Instance.GetGiftsDialog();
            dialog.tabMode = 1;
            DialogsController.Instance.Show(dialog.gameObject, false, true);
        }
        else
        {
            FBloginDialog dialog = DialogsController.Instance.GetDialog("FBloginDialog") as FBloginDialog;
            DialogsController.Instance.Show(dialog.gameObject, false, true);
        }
    }

    void Update()
    {
        // True once more than counterUpdateDelta seconds have passed: with lastCounterUpdate at
        // 10, the refresh runs on the first frame after 15.
        if ((Time.time - counterUpdateDelta) > lastCounterUpdate)
        {
            lastCounterUpdate = Time.time;
            InitCounter();
        }

        if ((Time.time - giftsUpdateDelta) > lastGiftsUpdate)
        {
            lastGiftsUpdate = Time.time;
            if (!string.IsNullOrEmpty(UserController.Instance.fbID))
            {
                FacebookController.Instance.GetActualGifts();
            }
        }

        // Shows the tooltip while a press is still held past touchTime; checking the panel keeps
        // it from being shown again on every frame.
        if (touchStarted > 0 && tooltip.panel.enabled == false && (Time.time - touchStarted) > touchTime)
        {
                tooltip.SetText("button_gifts", new string[0], string.Empty, string.Empty);
                tooltip.Show(transform.localPosition + new Vector3(20, -10, 0) * GameController.Instance.dialogsMulty, "right", 2.5f);                
        }
    }
}
