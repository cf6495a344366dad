/*
 * Plays the removal effect for one gem on the board and then returns the gem's object to its pool.
 * DoStart chooses a coroutine from killType and from the gem's own flags (colorbox type, bomb,
 * fiery). The bomb and star-bomb paths also start their blast on other gems through
 * JewelsController. Most coroutines drop the gem from the controller's jewels, animate the shared
 * sprites of jewelManager for a few frames, put those sprites back to a neutral state and call
 * KillJewel. Every coroutine ends by destroying this component, so one instance serves a single
 * removal or effect.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class KillJewelManager : MonoBehaviour
{
    public JewelManager jewelManager;
    /// <summary>
    /// Compared against "byfinishweapon", "bycolorbox" and "bybomb". Any other value leaves the
    /// choice to the gem's flags or to the standard animation.
    /// </summary>
    public string killType;

    UISpriteAnimation addAnimation;

	/// <summary>
	/// The order of checks sets precedence. "byfinishweapon" beats everything, even a null gem. A
	/// colorbox, bomb or fiery gem then plays its own effect even when killType is "bycolorbox" or
	/// "bybomb". With a null gem, only the killType branches or the standard animation can run.
	/// doNotAffectFields goes only to the bomb and star-bomb paths.
	/// </summary>
	public void DoStart(List<Field> doNotAffectFields = null)
    {
        Jewel j = jewelManager.Jewel;


        if (j != null)
            UDebug.Log("field = " + j.fieldId + " j = " + j + " | j.jewelType = " + j.jewelType);

        if (killType == "byfinishweapon")
        {
            // Scores are added at once, at the gem's local position, before the animation starts.
            JewelsController.Instance.levelMap.AddScores(jewelManager.tr.localPosition, Config.reward_for_moves_remains);
            StartCoroutine(FinishWeaponKillAnimation());
        }
        else if (j != null && j.jewelType == JewelTypes.colorbox)
        {
            StartCoroutine(ColorboxKillAnimation());
        }
        else if (j != null && j.bomb)
        {
            SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_use_bomb);

            // The flag is cleared before the blast is applied, so the gem no longer counts as a
            // bomb while DoBombOnJewels runs.
            jewelManager.Jewel.bomb = false;

            JewelsController.Instance.DoBombOnJewels(jewelManager.Jewel, doNotAffectFields);

            StartCoroutine(BombKillAnimation());
        }
        else if (j != null && j.fiery)
        {
            SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_use_star_bomb);

            jewelManager.Jewel.fiery = false;

            // StartCoroutine runs StarBombKillAnimation up to its first yield before returning. So
            // the stars are spawned, and the gem is usually taken out of the jewels, before
            // DoStarBombOnJewels is called.
            int fId = jewelManager.Jewel.fieldId;

            StartCoroutine(StarBombKillAnimation(doNotAffectFields));

            JewelsController.Instance.DoStarBombOnJewels(fId, doNotAffectFields);

            // The field is emptied only after the star blast has been applied from it.
            JewelsController.Instance.levelMap.fields[fId].SetJewelId(-1);
        }
        else if (killType == "bycolorbox")
        {
            StartCoroutine(ByColorBoxKillAnimation());
        }
        else if (killType == "bybomb")
        {
            StartCoroutine(ByBombKillAnimation());
        }
        else
        {
            StartCoroutine(StandartKillAnimation());
        }
    }

    /// <summary>
    /// Only "bycolorbox" starts anything. For any other killType nothing runs and the component
    /// stays attached.
    /// </summary>
    public void DoEffectOnly()
    {
        if (killType == "bycolorbox")
        {
            StartCoroutine(ByColorBoxAnimationOnly());
        }
    }

    /// <summary>
    /// Ten frames at -0.05 take alpha from 1 to 0.5, not to 0. The overlay's remove_effect_
    /// animation carries the visible removal. Alpha is then set back to 1 so the pooled sprite can
    /// be reused.
    /// </summary>
    System.Collections.IEnumerator StandartKillAnimation()
    {
        JewelsController.Instance.RemoveFromJewels(jewelManager.jewelId);
        jewelManager.sprite.depth = 10;

        jewelManager.overHolder.localScale = Vector3.one;

        jewelManager.spriteOver.enabled = true;
        jewelManager.spriteOver.MakePixelPerfect();
        jewelManager.spriteOverAnim.enabled = true;
        jewelManager.spriteOverAnim.namePrefix = "remove_effect_";
        // Restarts the overlay animation from its first frame under the new prefix.
        jewelManager.spriteOverAnim.Reset();

        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForEndOfFrame();
            jewelManager.sprite.alpha -= 0.05f;
        }
       
        jewelManager.sprite.alpha = 1f;
        jewelManager.spriteOver.enabled = false;
        jewelManager.spriteOverAnim.enabled = false;

        KillJewel();

        Destroy(this);
    }

    /// <summary>
    /// The gem sprite is hidden at once and replaced by a one-shot animation chosen by visualType,
    /// for example prefix an_jewel3_ for visualType 3. The do-while waits at least one frame, then
    /// until that animation stops playing.
    /// </summary>
    System.Collections.IEnumerator ByBombKillAnimation()
    {
        JewelsController.Instance.RemoveFromJewels(jewelManager.jewelId);
        jewelManager.sprite.depth = 10;

        jewelManager.overHolder.localScale = Vector3.one;

        jewelManager.spriteOver.enabled = true;
        jewelManager.spriteOverAnim.enabled = true;
        jewelManager.spriteOverAnim.loop = false;
        jewelManager.spriteOverAnim.namePrefix = "an_jewel" + jewelManager.Jewel.visualType + "_";
        jewelManager.spriteOverAnim.Reset();

        jewelManager.sprite.alpha = 0;
        do
        {
            yield return new WaitForEndOfFrame();
        }
        while (jewelManager.spriteOverAnim.isPlaying);

        jewelManager.sprite.alpha = 1f;

        jewelManager.spriteOver.enabled = false;
        jewelManager.spriteOverAnim.enabled = false;

        KillJewel();

        Destroy(this);
    }

    /// <summary>
    /// Same timing as StandartKillAnimation; the finish-weapon score was already added in DoStart.
    /// </summary>
    System.Collections.IEnumerator FinishWeaponKillAnimation()
    {
        JewelsController.Instance.RemoveFromJewels(jewelManager.jewelId);
        jewelManager.sprite.depth = 10;

        jewelManager.overHolder.localScale = Vector3.one;

        jewelManager.spriteOver.enabled = true;
        jewelManager.spriteOver.MakePixelPerfect();
        jewelManager.spriteOverAnim.enabled = true;
        jewelManager.spriteOverAnim.namePrefix = "remove_effect_";
        jewelManager.spriteOverAnim.Reset();

        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForEndOfFrame();
            jewelManager.sprite.alpha -= 0.05f;
        }
       
        jewelManager.sprite.alpha = 1f;
        jewelManager.spriteOver.enabled = false;
        jewelManager.spriteOverAnim.enabled = false;

        KillJewel();

        Destroy(this);
    }

    /// <summary>
    /// Like the standard animation, but with the bomb_explosion_ overlay and no pixel-perfect
    /// resize.
    /// </summary>
    System.Collections.IEnumerator BombKillAnimation()
    {
        JewelsController.Instance.RemoveFromJewels(jewelManager.jewelId);

        jewelManager.sprite.depth = 10;

        jewelManager.overHolder.localScale = Vector3.one;

        jewelManager.spriteOver.enabled = true;
        jewelManager.spriteOverAnim.enabled = true;
        jewelManager.spriteOverAnim.namePrefix = "bomb_explosion_";
        jewelManager.spriteOverAnim.Reset();

        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForEndOfFrame();
            jewelManager.sprite.alpha -= 0.05f;
        }

        jewelManager.sprite.alpha = 1f;
        jewelManager.spriteOver.enabled = false;
        jewelManager.spriteOverAnim.enabled = false;

        KillJewel();

        Destroy(this);
    }

    /// <summary>
    /// Spawns four star parts at this gem's position and sends them left, right, up and down past
    /// the board edges. It also plays the explosion overlay and then fades and recycles the gem.
    /// </summary>
    System.Collections.IEnumerator StarBombKillAnimation(List<Field> doNotAffectFields = null)
    {
        jewelManager.sprite.depth = 10;

        jewelManager.overHolder.localScale = Vector3.one;

        jewelManager.spriteOver.enabled = true;
        jewelManager.spriteOverAnim.enabled = true;
        jewelManager.spriteOverAnim.namePrefix = "bomb_explosion_";
        jewelManager.spriteOverAnim.Reset();

        var starManager1 = GameLevelController.Instance.playArea.starBombPartManager.Spawn();
        starManager1.transform.parent = GameLevelController.Instance.playArea.transform;
        starManager1.transform.localScale = Vector3.one;
        starManager1.transform.localPosition = transform.localPosition;

        var starManager2 = GameLevelController.Instance.playArea.starBombPartManager.Spawn();
        starManager2.transform.parent = GameLevelController.Instance.playArea.transform;
        starManager2.transform.localScale = Vector3.one;
        starManager2.transform.localPosition = transform.localPosition;

        var starManager3 = GameLevelController.Instance.playArea.starBombPartManager.Spawn();
        starManager3.transform.parent = GameLevelController.Instance.playArea.transform;
        starManager3.transform.localScale = Vector3.one;
        starManager3.transform.localPosition = transform.localPosition;

        var starManager4 = GameLevelController.Instance.playArea.starBombPartManager.Spawn();
        starManager4.transform.parent = GameLevelController.Instance.playArea.transform;
        starManager4.transform.localScale = Vector3.one;
        starManager4.transform.localPosition = transform.localPosition;

        var currentField = JewelsController.Instance.levelMap.GetFieldById(jewelManager.Jewel.fieldId);
        // The distances are measured in whole fields from the field's column and row. For example,
        // with x = 2, mapWidth = 8 and fieldSize = 100, toLeft is 300 and toRight is (8 - 2 + 1) *
        // 100 = 700.
        var toLeft = (currentField.x + 1) * GameLevelController.Instance.fieldSize;
        var toRight = (JewelsController.Instance.levelMap.mapWidth - currentField.x + 1) * GameLevelController.Instance.fieldSize;

        var toTop = (currentField.y + 1) * GameLevelController.Instance.fieldSize;
        var toBottom = (JewelsController.Instance.levelMap.mapHeight - currentField.y + 1) * GameLevelController.Instance.fieldSize;

        // Targets are taken from the field manager's position, while the stars start from this
        // object's localPosition.
        var cPos = currentField.fManager.tr.localPosition;

        starManager1.GoToPoint(new Vector3(cPos.x - toLeft, cPos.y, cPos.z));
        // The rotations 180, 0, 90 and -90 turn each star toward its direction of travel.
        starManager1.transform.localRotation = Quaternion.Euler(0, 0, 180);

        starManager2.GoToPoint(new Vector3(cPos.x + toRight, cPos.y, cPos.z));
        starManager2.transform.localRotation = Quaternion.Euler(0, 0, 0);


        starManager3.GoToPoint(new Vector3(cPos.x, cPos.y + toTop, cPos.z));
        starManager3.transform.localRotation = Quaternion.Euler(0, 0, 90);

        starManager4.GoToPoint(new Vector3(cPos.x, cPos.y - toBottom, cPos.z));
        starManager4.transform.localRotation = Quaternion.Euler(0, 0, -90);

        int curId = jewelManager.Jewel.fieldId;
        Field f = JewelsController.Instance.levelMap.GetFieldById(curId);
        // When the gem's own field is in doNotAffectFields, it stays in the controller's jewels.
        // It is still faded, removed from jewelsManagers and recycled by KillJewel.
        if (doNotAffectFields != null && doNotAffectFields.Contains(f))
        {
        }
        else
        {
            JewelsController.Instance.RemoveFromJewels(jewelManager.jewelId);
        }

        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForEndOfFrame();
            jewelManager.sprite.alpha -= 0.05f;
        }

        jewelManager.sprite.alpha = 1f;
        jewelManager.spriteOver.enabled = false;
        jewelManager.spriteOverAnim.enabled = false;

        KillJewel();

        Destroy(this);
    }


    /// <summary>
    /// After one frame, each of ten frames lowers alpha by 0.07 and scales by 1.05. That ends near
    /// alpha 0.3 and scale 1.63 times the start (1.05^10). Unlike the other paths, this one does
    /// not restore alpha or scale itself.
    /// </summary>
    System.Collections.IEnumerator ColorboxKillAnimation()
    {
        JewelsController.Instance.RemoveFromJewels(jewelManager.jewelId);

        yield return new WaitForEndOfFrame();

        for (int i = 10; i > 0; i--)
        {
            jewelManager.sprite.alpha -= 0.07f;
            jewelManager.tr.localScale *= 1.05f;

            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();

        KillJewel();

        Destroy(this);
    }

    System.Collections.IEnumerator ByColorBoxKillAnimation()
    {
        // Plays a one-shot lightning strike on the second overlay. The gem fades for as long as
        // the strike plays, then the gem is killed.
        JewelsController.Instance.RemoveFromJewels(jewelManager.jewelId);

        jewelManager.overHolder.localScale = Vector3.one;

        jewelManager.spriteOver2.enabled = true;
        // The +1000 depth keeps the lightning drawn above the gem sprite.
        jewelManager.spriteOver2.depth = jewelManager.sprite.depth + 1000;
        jewelManager.spriteOverAnim2.enabled = true;
        jewelManager.spriteOverAnim2.loop = false;
        jewelManager.spriteOverAnim2.namePrefix = "lightning_00";
        jewelManager.spriteOverAnim2.Reset();
        // The offset is scaled by dialogsMulty, so it follows the same scale factor as the
        // dialogs.
        jewelManager.spriteOver2.transform.localPosition += new Vector3(90, 150, 0) * GameController.Instance.dialogsMulty;

        // The fade runs as long as the lightning plays, so alpha can drop below zero on long
        // animations; Init sets it back to 1 when the pooled gem is used again.
        do
        {
            jewelManager.sprite.alpha -= 0.07f;

            yield return new WaitForEndOfFrame();
        }
        while
        (jewelManager.spriteOverAnim2.isPlaying);

        yield return new WaitForEndOfFrame();

        // Set to zero rather than having the offset subtracted, so the overlay's resting position
        // is taken to be its origin.
        jewelManager.spriteOver2.transform.localPosition = Vector3.zero;

        jewelManager.spriteOver2.enabled = false;

        KillJewel();

        Destroy(this);
    }

    /// <summary>
    /// Same lightning as ByColorBoxKillAnimation, but without removing, fading or recycling the
    /// gem. Only this component is destroyed afterwards.
    /// </summary>
    System.Collections.IEnumerator ByColorBoxAnimationOnly()
    {
        jewelManager.overHolder.localScale = Vector3.one;

        jewelManager.spriteOver2.enabled = true;
        jewelManager.spriteOver2.depth = jewelManager.sprite.depth + 1000;
        jewelManager.spriteOverAnim2.enabled = true;
        jewelManager.spriteOverAnim2.loop = false;
        jewelManager.spriteOverAnim2.namePrefix = "lightning_00";
        jewelManager.spriteOverAnim2.Reset();
        jewelManager.spriteOver2.transform.localPosition += new Vector3(90, 150, 0) * GameController.Instance.dialogsMulty;

        do
        {
            yield return new WaitForEndOfFrame();
        }
        while
        (jewelManager.spriteOverAnim2.isPlaying);

        yield return new WaitForEndOfFrame();

        jewelManager.spriteOver2.transform.localPosition = Vector3.zero;

        jewelManager.spriteOver2.enabled = false;

        Destroy(this);
    }
		
	/// <summary>
	/// Unregisters the manager from the level map's jewelsManagers by its jewelId and returns its
	/// object to the pool. Each kill coroutine calls this once, just before destroying the
	/// component.
	/// </summary>
	void KillJewel()
	{
		JewelsController.Instance.levelMap.jewelsManagers.Remove(jewelManager.jewelId);
		if (jewelManager != null)
			jewelManager.Recycle();
	}
}
