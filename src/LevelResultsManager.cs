/*
 * Fills in the level results dialog from a LevelDialog and GameController's counters, then reveals
 * two checkmarks one after the other. Init fits the dialog to the screen once, picks win or fail
 * artwork, sets each checkmark to a tick or a cross, and writes the level's points into a
 * localized label. Both checkmarks start hidden. iTween punch-scale tweens then call EnableSprite
 * by name when they start, to show each sprite, and FixSprite when they finish, to restore its
 * pixel-perfect size.
 */
using UnityEngine;
using System.Collections;


public class LevelResultsManager : MonoBehaviour {

    public UILocalize scores;
    public UISprite amuletCheckpoint;
    public UISprite starsCheckpoint;

    private bool sizeInited = false;

    public void Init(LevelDialog levelDialog)
    {

        // sizeInited makes the screen fitting happen only on the first Init call, so later calls
        // on the same object skip it.
        if (!sizeInited)
        {
            DialogsController.Instance.InitDialogToScreen(gameObject);
            sizeInited = true;
        }

        if (levelDialog.status == "success")
        {
           levelDialog.characters_win.enabled = true;
           levelDialog.professor_win.enabled = true;
        }
        else
        {
            levelDialog.professor_fail.enabled = true;
        }

        UDebug.Log("GameController.Instance.levelPartsToSave = " + GameController.Instance.levelPartsToSave);
        UDebug.Log("GameController.Instance.levelPartsSaved = " + GameController.Instance.levelPartsSaved);
        UDebug.Log("levelDialog.stars = " + levelDialog.stars);

        // The amulet gets a tick only when every level part that had to be saved was saved, e.g. 3
        // of 3; 2 of 3 shows a cross.
        if (GameController.Instance.levelPartsToSave == GameController.Instance.levelPartsSaved)
        {
            amuletCheckpoint.spriteName = "checkbox_mark";
        }
        else{
            amuletCheckpoint.spriteName = "checkbox_mark_cross";
        }

        if (levelDialog.stars > 0)
        {
            starsCheckpoint.spriteName = "checkbox_mark";
        }
        else{
            starsCheckpoint.spriteName = "checkbox_mark_cross";
        }

        // The points become the localization's first value, and Localize re-renders the label with
        // them.
        scores.values = new string[]{GameController.Instance.levelFinishedPoints.ToString()};
        scores.Localize();

        amuletCheckpoint.enabled = false;
        starsCheckpoint.enabled = false;
        // The sprite is reset to its pixel-perfect size before localScale is read, so the punch
        // amount is 1.8 times its native scale.
        amuletCheckpoint.MakePixelPerfect();
        

        Hashtable iTweenArgs = new Hashtable();
        iTweenArgs.Add("amount", amuletCheckpoint.transform.localScale * 1.8f);
        iTweenArgs.Add("islocal", true);
        // The amulet waits 2 s and the stars wait 3 s, so the checkmarks pop in one after the
        // other, each punch lasting 1.5 s.
        iTweenArgs.Add("delay", 1f + 1.0f);
        iTweenArgs.Add("time", 1.5f);
        iTweenArgs.Add("onstart", "EnableSprite");
        iTweenArgs.Add("onstarttarget", this.gameObject);
        iTweenArgs.Add("onstartparams", amuletCheckpoint);
        iTweenArgs.Add("oncomplete", "FixSprite");
        iTweenArgs.Add("oncompletetarget", this.gameObject);
        iTweenArgs.Add("oncompleteparams", amuletCheckpoint);

        iTween.PunchScale(amuletCheckpoint.gameObject, iTweenArgs);

        starsCheckpoint.MakePixelPerfect();


        iTweenArgs = new Hashtable();
        iTweenArgs.Add("amount", starsCheckpoint.transform.localScale * 1.8f);
        iTweenArgs.Add("islocal", true);
        iTweenArgs.Add("delay", 2f + 1.0f);
        iTweenArgs.Add("time", 1.5f);
        iTweenArgs.Add("onstart", "EnableSprite");
        iTweenArgs.Add("onstarttarget", this.gameObject);
        iTweenArgs.Add("onstartparams", starsCheckpoint);
        iTweenArgs.Add("oncomplete", "FixSprite");
        iTweenArgs.Add("oncompletetarget", this.gameObject);
        iTweenArgs.Add("oncompleteparams", starsCheckpoint);

        iTween.PunchScale(starsCheckpoint.gameObject, iTweenArgs);

    }

    private void EnableSprite(UISprite sprite)
    {
        sprite.enabled = true;
    }


    private void FixSprite(UISprite sprite)
    {
        sprite.MakePixelPerfect();
    }
}
