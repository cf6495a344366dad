/*
 * Acts as the on-screen view and touch handler for one piece on a match-three board, drawing a
 * base sprite plus typed, over and under layers chosen from the piece's model. The model is found
 * through jewelId in JewelsController.Instance.levelMap, or through a temporary jewel when the id
 * is -1 or absent. Press, drag and release messages are turned either into a targeted booster
 * action or into a swap with a neighbour. OnDrag adds up movement and calls DoDragToNeighbor,
 * which makes a tentative swap and starts CheckDrugResult. JevelDropped then commits the swap (a
 * match or a colorbox) or rolls it back from the map backup. Init must run first: it registers the
 * view in levelMap.jewelsManagers, caches the transform and clears drag state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class JewelManager : MonoBehaviour
{
    /// <summary>
    /// Layer roles as the code uses them: spriteUnder sits at base depth − 1 and carries the fire
    /// glow and highlights. spriteTyped shows the ice or lock overlay. spriteOver and spriteOver2
    /// sit above the base and carry the unlock, unfreeze and hint effects.
    /// </summary>
    public UISprite sprite, spriteTyped, spriteOver, spriteOver2, spriteUnder;
    public UISpriteAnimation spriteOverAnim, spriteOverAnim2, spriteUnderAnim;
    public Transform overHolder, underHolder;
    public BoxCollider jCollider;
    /// <summary>
    /// Key into levelMap. With -1 the view has no map entry, so Jewel falls back to _tempJewel and
    /// Init skips registration.
    /// </summary>
    public int jewelId;

    /// <summary>
    /// Set on press-down and cleared by JevelDropped. It gates OnDrag and release handling, so the
    /// delayed CheckDrugResult and the finger release resolve one drop between them, not two.
    /// </summary>
    [HideInInspector]
    public bool allowDrugChecking;

    /// <summary>
    /// Fallback model for views without a map entry, stored whenever Init or UpdateView is given a
    /// jewel explicitly.
    /// </summary>
    private Jewel _tempJewel;

    /// <summary>
    /// A map entry always wins over _tempJewel when jewelId is set. For example, jewelId 5 with an
    /// entry returns that entry even if a temp jewel was stored. The temp jewel is used only when
    /// the id is -1 or the lookup returns null.
    /// </summary>
    public Jewel Jewel
    {
        get
        {
            if (jewelId == -1 && _tempJewel != null)
                return _tempJewel;
            var j = JewelsController.Instance.levelMap.GetJewelById(jewelId);
            if (j != null)
                return j;
            return _tempJewel;
        }
    }

    public Jewel TempJewel
    {
        set
        {
            _tempJewel = value;
        }
    }

    private Transform _tr;
    /// <summary>
    /// Caches the transform on first read. DoKeyAnimation uses _tr directly, so it depends on tr
    /// having been read once already, as Init does.
    /// </summary>
    public Transform tr
    {
        get
        {
            if (_tr == null && transform != null)
                _tr = transform;
            return _tr;
        }
    }

    /// <summary>
    /// Both thresholds are fractions of GameController.fieldSize. With a cell size of 80, the
    /// visual nudge is capped at 8 units and a swap starts once either axis reaches 24.
    /// </summary>
    private float maxDeltaForVisualDrug = 0.1f;
    private float maxDeltaForSwop = 0.3f;

    /// <summary>
    /// Cached result of IsJewelDraggable. CheckDragAllowed refreshes it in Init and UpdateView,
    /// after Unfroze, and after Unlock removes the last lock. OnDrag ignores it in booster swap
    /// mode.
    /// </summary>
    private bool isDragAllowed;

    /// <summary>
    /// Grows with every accepted OnDrag call and is reset only by Init and at the end of
    /// JevelDropped, so it measures the whole gesture.
    /// </summary>
    private Vector2 totalDragDelta ;
    /// <summary>
    /// Id of the neighbour tentatively swapped with this piece, or -1 when there is none.
    /// DoDragToNeighbor sets it and JevelDropped consumes it.
    /// </summary>
    private int changedWithJewelId;

    /// <summary>
    /// True from AnimateTo until iTween calls AnimateToFinished. While it is set, OnDrag keeps
    /// adding to the delta but does not start another swap.
    /// </summary>
    private bool inAnimateTo;

    /// <summary>
    /// With no argument, the model comes from the Jewel property, which must resolve to a jewel
    /// because j.jManager is dereferenced. A given jewel is also stored as _tempJewel.
    /// </summary>
    public void Init(Jewel newjewel = null, int depth = 10)
    {

        Jewel j;
        if (newjewel == null)
            j = Jewel;
        else
        {
            j = newjewel;
            _tempJewel = j;
        }

        // Back-link used elsewhere to reach this view from the model, for example
        // j.jManager.UpdateView in BoosterCreationFinish and j.jManager.jewelId in JevelDropped.
        j.jManager = this;

        sprite.depth = depth;
        sprite.alpha = 1;

        spriteTyped.alpha = 1;
        spriteTyped.enabled = false;

        UpdateView(j);

        // Makes the collider one cell square, so a press anywhere in the cell reaches this
        // component.
        jCollider.size = new Vector3(GameController.Instance.fieldSize, GameController.Instance.fieldSize, 1);

        CheckDragAllowed();
        
        totalDragDelta = Vector2.zero;
        changedWithJewelId = -1;
        inAnimateTo = false;

        if (jewelId != -1)
            JewelsController.Instance.levelMap.jewelsManagers.Add(jewelId, this);

        // Clears any scale left over from an earlier zoom or key animation, then tells both
        // sprites their parent has changed so they refresh their placement.
        tr.localScale = Vector3.one;
        sprite.ParentHasChanged();
        spriteTyped.ParentHasChanged();
    }

    /// <summary>
    /// Hides the under and over layers first and sets their depths one below and one above the
    /// base. If no model resolves, the method returns with only those layers reset. The type checks
    /// are separate ifs; each matches one type.
    /// </summary>
    public void UpdateView(Jewel newjewel = null)
    {
        spriteUnder.enabled = false;
        spriteUnderAnim.enabled = false;
        spriteUnderAnim.loop = false;
        spriteUnder.depth = sprite.depth - 1;

        spriteOver.enabled = false;
        spriteOverAnim.enabled = false;
        spriteOverAnim.loop = false;
        spriteOver.depth = sprite.depth + 1;

        Jewel j;
        if (newjewel == null)
        {
            j = Jewel;
            if (j == null)
                return;
        }
        else
        {
            j = newjewel;
            _tempJewel = j;
        }

        if (j.jewelType == JewelTypes.colorbox)
        {
            spriteTyped.enabled = false;
            spriteUnder.enabled = false;
            // Colorbox, bomb and fiery pieces all start the ZoomJewel pulse when their view is
            // refreshed.
            sprite.spriteName = "jewel_colorbox";
            StartCoroutine(ZoomJewel());
        }

        if (j.jewelType == JewelTypes.standart)
        {
            // Names are built from visualType. For example, visualType 3 gives "jewel3", and with
            // a bomb "jewel3_bomb".
            sprite.spriteName = "jewel" + j.visualType;
            if (j.bomb)
            {
                spriteTyped.enabled = false;
                sprite.spriteName += "_bomb";
                StartCoroutine(ZoomJewel());
            }
            if (j.fiery)
            {
                spriteTyped.enabled = false;
                // Enlarging the holder lets the looping fire animation spread beyond the cell
                // edges.
                underHolder.transform.localScale = Vector3.one * 1.6f;
                spriteUnder.enabled = true;
                spriteUnder.alpha = 1f;
                spriteUnderAnim.enabled = true;
                spriteUnderAnim.namePrefix = "fiery_jewel_";
                spriteUnderAnim.loop = true;
                spriteUnderAnim.Reset();
                // A bomb started its zoom above; a second one would double the growth.
                if (!j.bomb)
                    StartCoroutine(ZoomJewel());
            }
            // Ice takes precedence over locks. A frozen piece with 2 locks shows only the ice
            // overlay until it is unfrozen. Lock art is named by count, such as "jewel_locked_2".
            if (j.frozen)
            {
                spriteTyped.enabled = true;
                spriteTyped.spriteName = "jewel_ice";
                spriteTyped.depth = sprite.depth + 1;
                spriteTyped.MakePixelPerfect();
            }
            else if (j.locks > 0)
            {
                spriteTyped.enabled = true;
                spriteTyped.spriteName = "jewel_locked_" + j.locks;
                spriteTyped.depth = sprite.depth + 1;
                spriteTyped.MakePixelPerfect();
            } else
                spriteTyped.enabled = false;
        }

        if (j.jewelType == JewelTypes.amulet)
        {
            // Below two key parts the whole key is drawn. Otherwise the piece image is chosen by
            // the model's visualType. For example, keyType 1 and visualType 2 give
            // "key1_p2_field".
            if (GameLevelController.Instance.keyParts < 2)
            {
                sprite.spriteName = "key" + GameLevelController.Instance.keyType + "_full_field";
            }
            else
            {
                sprite.spriteName = "key" + GameLevelController.Instance.keyType + "_p" + Jewel.visualType + "_field";
            }
        }
        // A type change can change draggability, and MakePixelPerfect resizes the base to the
        // newly chosen atlas image.
        CheckDragAllowed();
        sprite.MakePixelPerfect();
    }


    void OnClick()
    {
        GameController.Instance.UserActive();

    }

    /// <summary>
    /// On release, the booster modes are tried in a fixed order: bomb, steal, break ice, unlock.
    /// The first whose target fits consumes the tap and returns. A tap on an unfit piece falls
    /// through to the next mode and finally to normal drop handling.
    /// </summary>
    void OnPress(bool start)
    {
        if (!start) //UP
        {

            // The bomb booster accepts any piece in the map except colorboxes and amulets. Each
            // booster branch ends the same way: it unmasks the field, clears its mode, disables
            // the booster buttons, runs the action, clears the hint and restarts the idle timers.
            if (JewelsController.Instance.boosterBombMode)
            {
                var bj = JewelsController.Instance.levelMap.GetJewelById(jewelId);
                if (bj != null
                    && bj.jewelType != JewelTypes.colorbox
                    && bj.jewelType != JewelTypes.amulet)
                {
                    JewelsController.Instance.UnMaskTheGameField(JewelTypes.standart, Boosters.bomb);
                    SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_use_dynamite);
                    JewelsController.Instance.boosterBombMode = false;
                    GameLevelController.Instance.onDemandBoosters.SetAllDisabledMode();
                    KillByBombBooster();
                    // Clearing hintJewelIds also stops a running hint, since DoHintAnimation
                    // checks it at every stage. The two timestamps restart idle timing from this
                    // tap.
                    JewelsController.Instance.hintJewelIds = null;
                    JewelsController.Instance.lastActionTime = Time.realtimeSinceStartup;
                    JewelsController.Instance.lastActionCheckTime = Time.realtimeSinceStartup;
                    return;
                }
            }


            if (JewelsController.Instance.boosterStealMode)
            {
                var j = JewelsController.Instance.levelMap.GetJewelById(jewelId);
                // As in the bomb branch, a view whose id is no longer in the map takes no tap.
                if (j != null && j.jewelType == JewelTypes.amulet)
                {
                    JewelsController.Instance.UnMaskTheGameField(JewelTypes.amulet, Boosters.steal);
                    SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_use_hand);
                    JewelsController.Instance.boosterStealMode = false;
                    GameLevelController.Instance.onDemandBoosters.SetAllDisabledMode();
                    StealByBooster();
                    JewelsController.Instance.hintJewelIds = null;
                    JewelsController.Instance.lastActionTime = Time.realtimeSinceStartup;
                    JewelsController.Instance.lastActionCheckTime = Time.realtimeSinceStartup;
                    return;
                }
            }

            // Breaking ice and unlocking also block swaps and schedule a reposition, which the
            // bomb branch leaves to KillByBombBooster.
            if (JewelsController.Instance.boosterBreakMode)
            {
                var j = JewelsController.Instance.levelMap.GetJewelById(jewelId);
                if (j != null && j.jewelType == JewelTypes.standart
                    && j.frozen)
                {
                    JewelsController.Instance.UnMaskTheGameField(JewelTypes.standart, Boosters.breakice);
                    JewelsController.Instance.boosterBreakMode = false;
                    GameLevelController.Instance.onDemandBoosters.SetAllDisabledMode();
                    BreakIceByBooster();
                    JewelsController.Instance.allowPlayerSwap = false;
                    JewelsController.Instance.WaitAndRepositionJewels();
                    JewelsController.Instance.hintJewelIds = null;
                    JewelsController.Instance.lastActionTime = Time.realtimeSinceStartup;
                    JewelsController.Instance.lastActionCheckTime = Time.realtimeSinceStartup;
                    return;
                }
            }

            if (JewelsController.Instance.boosterUnlockMode)
            {
                var j = JewelsController.Instance.levelMap.GetJewelById(jewelId);
                if (j != null && j.jewelType == JewelTypes.standart
                    && j.locks > 0)
                {
                    JewelsController.Instance.UnMaskTheGameField(JewelTypes.standart, Boosters.unlock);
                    JewelsController.Instance.boosterUnlockMode = false;
                    GameLevelController.Instance.onDemandBoosters.SetAllDisabledMode();
                    UnlockByBooster();
                    JewelsController.Instance.allowPlayerSwap = false;
                    JewelsController.Instance.WaitAndRepositionJewels();
                    JewelsController.Instance.hintJewelIds = null;
                    JewelsController.Instance.lastActionTime = Time.realtimeSinceStartup;
                    JewelsController.Instance.lastActionCheckTime = Time.realtimeSinceStartup;
                    return;
                }
            }


            // Reached on a normal release, or when no booster target fit. If CheckDrugResult
            // already resolved the drop, allowDrugChecking is false and nothing more happens.
            if (allowDrugChecking)
                JevelDropped();
        }
        else
        {
            SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_touch_stone);
            allowDrugChecking = true;
        }
    }

    /// <summary>
    /// A drag counts only when the press armed it and the piece is draggable (or booster swap mode
    /// is on). Any of the four targeted booster modes blocks dragging entirely.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        if (!allowDrugChecking)
            return;

        if (!JewelsController.Instance.boosterSwapMode)
            if (!isDragAllowed)
                return;

        if (JewelsController.Instance.boosterBombMode || JewelsController.Instance.boosterStealMode || JewelsController.Instance.boosterBreakMode || JewelsController.Instance.boosterUnlockMode)
            return;

        totalDragDelta += delta;


        if (inAnimateTo)
            return;

        UDebug.Log("[JewelManager] [OnDrag]  this.totalDragDelta = " + totalDragDelta);

        // Each axis is tested alone against fieldSize × 0.3. With a cell size of 80, a total of
        // (10, −25) triggers because |−25| ≥ 24.
        if (Mathf.Abs(totalDragDelta.x) >= GameController.Instance.fieldSize * maxDeltaForSwop
            || Mathf.Abs(totalDragDelta.y) >= GameController.Instance.fieldSize* maxDeltaForSwop)
        {
            if (JewelsController.Instance.allowPlayerSwap && GameLevelController.Instance.touchAllowed)
            {
                SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_swap);
                DoDragToNeighbor();            
            }
        }
        
    }

    /// <summary>
    /// Resolves a gesture. Without a tentative swap the piece just slides back home. With one, the
    /// map is backed up, the drop is applied, and the result is either a colorbox blast, a scoring
    /// match, or a rollback. In booster swap mode the rollback is skipped and the swap is kept.
    /// </summary>
    void JevelDropped()
    {

        JewelsController.Instance.levelMap.currentMatchesStep = 1;

        GameController.Instance.UserActive();
        allowDrugChecking = false;

        // Looked up before anything changes, so the no-swap branch returns the piece to its
        // original cell.
        var f_home = JewelsController.Instance.levelMap.GetFieldByJewelId(jewelId);
        if (changedWithJewelId >= 0)
        {
            JewelsController.Instance.allowPlayerSwap = false;
            // The backup must be taken before ApplyJewelDrop, because the no-match branch restores
            // exactly this state.
            JewelsController.Instance.levelMap.SaveStateToBackup();

            var f_homeOld = JewelsController.Instance.levelMap.GetFieldByJewelId(jewelId);
            var f_targetOld = JewelsController.Instance.levelMap.GetFieldByJewelId(changedWithJewelId);

            //before start match checking
            JewelsController.Instance.ApplyJewelDrop(jewelId, f_targetOld.id);

            // After the drop, the home field holds the neighbour, and its fieldId is set to match.
            var newHomeJewel = JewelsController.Instance.levelMap.GetJewelByFieldId(f_homeOld.id);
            newHomeJewel.fieldId = f_homeOld.id;

            // Either orientation of colorbox plus standard piece triggers DoColorbox and spends a
            // move. Both branches pass the occupant of the home field first and the occupant of
            // the target field second.
            if (Jewel.jewelType == JewelTypes.colorbox && newHomeJewel.jewelType == JewelTypes.standart)
            {
                SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_swap);
                SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_use_hypercube);

                GameLevelController.Instance.movesCounter.MinusMove();

                JewelsController.Instance.DoColorbox(
                    JewelsController.Instance.levelMap.GetJewelById(f_homeOld.JewelId()), JewelsController.Instance.levelMap.GetJewelById(f_targetOld.JewelId()));

                changedWithJewelId = -1;
                JewelsController.Instance.boosterSwapMode = false;
                GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();

                JewelsController.Instance.hintJewelIds = null;
                JewelsController.Instance.lastActionTime = Time.realtimeSinceStartup;
                JewelsController.Instance.lastActionCheckTime = Time.realtimeSinceStartup;
            }
            else
            if (newHomeJewel.jewelType == JewelTypes.colorbox && Jewel.jewelType == JewelTypes.standart)
            {
                SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_swap);
                SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_use_hypercube);

                GameLevelController.Instance.movesCounter.MinusMove();

                JewelsController.Instance.DoColorbox(
                    JewelsController.Instance.levelMap.GetJewelById(f_homeOld.JewelId()), JewelsController.Instance.levelMap.GetJewelById(f_targetOld.JewelId()));

                changedWithJewelId = -1;
                JewelsController.Instance.boosterSwapMode = false;
                GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();

                JewelsController.Instance.hintJewelIds = null;
                JewelsController.Instance.lastActionTime = Time.realtimeSinceStartup;
                JewelsController.Instance.lastActionCheckTime = Time.realtimeSinceStartup;
            }
            else
            if (JewelsController.Instance.levelMap.CheckMapForMatches(f_targetOld, f_homeOld))
            {
                if(JewelsController.Instance.boosterSwapMode)
                    JewelsController.Instance.UnMaskTheGameField(JewelTypes.standart, Boosters.swap);

                SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_swap);
                changedWithJewelId = -1;

                GameLevelController.Instance.movesCounter.MinusMove();

                JewelsController.Instance.WaitAndRepositionJewels(0.15f);
                JewelsController.Instance.boosterSwapMode = false;
                GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();

                JewelsController.Instance.hintJewelIds = null;
                JewelsController.Instance.lastActionTime = Time.realtimeSinceStartup;
                JewelsController.Instance.lastActionCheckTime = Time.realtimeSinceStartup;
            }
            else
            {
                // On an ordinary failed swap, the map is restored and both pieces are animated
                // back to their restored fields. The neighbour's view is reached through its
                // model's jManager.
                if (!JewelsController.Instance.boosterSwapMode)
                {
                    JewelsController.Instance.levelMap.ResetStateFromBackup();

                    var f_home_new = JewelsController.Instance.levelMap.GetFieldByJewelId(jewelId);
                    AnimateTo(f_home_new.fManager.tr.localPosition);

                    var j = JewelsController.Instance.levelMap.GetJewelById(changedWithJewelId);
                    var f_target_new = JewelsController.Instance.levelMap.GetFieldById(j.fieldId);
                    JewelsController.Instance.SwapJewelWithAnim(j.jManager.jewelId, f_target_new.id);
                }
                else
                {
                    JewelsController.Instance.UnMaskTheGameField(JewelTypes.standart, Boosters.swap);
                    SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_swap);
                    JewelsController.Instance.hintJewelIds = null;
                    JewelsController.Instance.lastActionTime = Time.realtimeSinceStartup;
                    JewelsController.Instance.lastActionCheckTime = Time.realtimeSinceStartup;
                }
                changedWithJewelId = -1;


                // In both no-match cases, swapping is re-enabled, swap mode is cleared and the
                // no-match sound plays.
                JewelsController.Instance.allowPlayerSwap = true;
                JewelsController.Instance.boosterSwapMode = false;
                GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();

                SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_no_match);
            }
        }
        else
        {
            AnimateTo(f_home.fManager.tr.localPosition);
        }

        totalDragDelta = Vector2.zero;
    }

    /// <summary>
    /// Resolves a tentative swap 0.2 s after it starts, even if the finger is still down. A release
    /// after that point finds allowDrugChecking already cleared.
    /// </summary>
    IEnumerator CheckDrugResult()
    {
        yield return new WaitForSeconds(0.2f);
        if (allowDrugChecking)
            JevelDropped();
    }

    /// <summary>
    /// The piece must be in the map. The lock count drops even when the animation is skipped. For
    /// example, 3 locks become 2 and show "jewel_locked_2". At 0 or below, the overlay is hidden
    /// and draggability is rechecked.
    /// </summary>
    public void Unlock()
    {
        var j = JewelsController.Instance.levelMap.GetJewelById(jewelId);
        if (j.locks > 0)
        {
            ShowUnlockAnim(j);
        }
        j.locks--;

        if (j.locks <= 0)
        {
            spriteTyped.enabled = false;
            CheckDragAllowed();
        }
        else
        {
            spriteTyped.spriteName = "jewel_locked_" + j.locks;
            spriteTyped.MakePixelPerfect();
        }
    }

    /// <summary>
    /// Resets overHolder, which the hint animation enlarges to 1.7, before playing the unlock
    /// frames. CheckUnfreezeEnd hides the layer once they finish.
    /// </summary>
    private void ShowUnlockAnim(Jewel j)
    {
        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_unlock);
        overHolder.transform.localScale = Vector3.one;
        spriteOver.enabled = true;
        spriteOverAnim.enabled = true;
        spriteOverAnim.namePrefix = "unlock_anim_";
        spriteOverAnim.loop = false;
        spriteOverAnim.Reset();
        StartCoroutine(CheckUnfreezeEnd());
    }

    /// <summary>
    /// Clears the frozen flag on the model itself, hides the ice overlay, plays the unfreeze frames
    /// on spriteOver and rechecks draggability.
    /// </summary>
    public void Unfroze()
    {
        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_break_ice);
        var j = JewelsController.Instance.levelMap.GetJewelById(jewelId);
        j.frozen = false;

        spriteTyped.enabled = false;

        overHolder.transform.localScale = Vector3.one;
        spriteOver.enabled = true;
        spriteOverAnim.enabled = true;
        spriteOverAnim.namePrefix = "Unfreeze_00";
        spriteOverAnim.loop = false;
        spriteOverAnim.Reset();

        CheckDragAllowed();

        StartCoroutine(CheckUnfreezeEnd());
    }

    /// <summary>
    /// Hides every overlay layer and its animation. The base sprite is left as it is.
    /// </summary>
    public void ResetInims()
    {
        spriteTyped.enabled = false;

        spriteOver.enabled = false;
        spriteOver2.enabled = false;
        spriteUnder.enabled = false;

        spriteOverAnim.enabled = false;
        spriteOverAnim2.enabled = false;
        spriteUnderAnim.enabled = false;
    }

    /// <summary>
    /// The do-while waits at least one frame before testing isPlaying, then polls each frame. It
    /// lingers 0.1 s after the last frame before hiding the layer.
    /// </summary>
    IEnumerator CheckUnfreezeEnd()
    {

        do
        {
            yield return new WaitForEndOfFrame();
        } while (spriteOverAnim.isPlaying);

        yield return new WaitForSeconds(0.1f);

        spriteOver.enabled = false;
        spriteOverAnim.enabled = false;
    }

    /// <summary>
    /// Any running iTween is destroyed first so two moves do not drive the object at once. The move
    /// is linear at speed 400, keeps the current z, and recycles the view on arrival.
    /// </summary>
    public void MoveToBomb(Field targetField)
    {
        iTween tween = gameObject.GetComponent<iTween>();
        if (tween != null)
        {
            DestroyImmediate(tween);
        }

        Vector3 newPos = targetField.fManager.tr.localPosition;
        Hashtable hash = new Hashtable();

        newPos.z = gameObject.transform.localPosition.z;
        hash.Add("position", newPos);
        hash.Add("islocal", true);
        hash.Add("speed", 400);
        hash.Add("easetype", iTween.EaseType.linear);
        hash.Add("oncompletetarget", this.gameObject);
        hash.Add("oncomplete", "MoveToBombFinished");

        iTween.MoveTo(this.gameObject, hash);
    }

    void MoveToBombFinished()
    {
        this.Recycle();
    }

    /// <summary>
    /// Time-based move (0.2 s by default) that keeps the current z. inAnimateTo stays true until
    /// AnimateToFinished runs from the iTween completion callback.
    /// </summary>
    public void AnimateTo(Vector3 newPos, float time = 0.2f)
    {
        iTween tween = gameObject.GetComponent<iTween>();
        if (tween != null)
        {
            DestroyImmediate(tween);
        }
        inAnimateTo = true;
        Hashtable hash = new Hashtable();
        newPos.z = tr.localPosition.z;
        hash.Add("position", newPos);
        hash.Add("islocal", true);
        hash.Add("time", time);
        hash.Add("easetype", iTween.EaseType.linear);
        hash.Add("oncompletetarget", this.gameObject);
        hash.Add("oncomplete", "AnimateToFinished");
        iTween.MoveTo(this.gameObject, hash);
    }

    void AnimateToFinished()
    {
        inAnimateTo = false;
    }


    /// <summary>
    /// Each kill method adds a fresh KillJewelManager and hands this view to it. This one keeps the
    /// default killType, and it reads Jewel.fieldId, so the model must resolve.
    /// </summary>
    public void Kill(List<Field> doNotAffectFields = null)
    {
        UDebug.Log("kill jewel start on " + Jewel.fieldId + " field");
        var kjm = gameObject.AddComponent<KillJewelManager>();
        kjm.jewelManager = this;
        kjm.DoStart(doNotAffectFields);
    }

    /// <summary>
    /// Scores at the piece's position before the bomb effect starts. KillByFinishWeapon and
    /// ColorBoxEffect add no score here.
    /// </summary>
    public void KillByBomb()
    {
        JewelsController.Instance.levelMap.AddScores(tr.localPosition , Config.score_explodedGem);

        var kjm = gameObject.AddComponent<KillJewelManager>();
        kjm.jewelManager = this;
        kjm.killType = "bybomb";
        kjm.DoStart();
    }

    public void KillByFinishWeapon()
    {
        var kjm = gameObject.AddComponent<KillJewelManager>();
        kjm.jewelManager = this;
        kjm.killType = "byfinishweapon";
        kjm.DoStart();
    }

    /// <summary>
    /// The field's jewel id is cleared at once, so the following reposition treats the cell as
    /// empty while the effect plays. The piece must be in the map, which OnPress checks before
    /// calling.
    /// </summary>
    public void KillByBombBooster()
    {
        var j = JewelsController.Instance.levelMap.GetJewelById(jewelId);

        JewelsController.Instance.levelMap.AddScores(tr.localPosition, Config.score_explodedGem);

        JewelsController.Instance.allowPlayerSwap = false;
        JewelsController.Instance.levelMap.fields[j.fieldId].SetJewelId(-1);

        var kjm = gameObject.AddComponent<KillJewelManager>();
        kjm.jewelManager = this;
        kjm.killType = "bybombbooster";
        kjm.DoStart();

        JewelsController.Instance.WaitAndRepositionJewels();
    }

    /// <summary>
    /// Counts one key part, scores at the field position and hands the amulet to FreeAmulet. Swaps
    /// stay blocked until the scheduled reposition.
    /// </summary>
    public void StealByBooster()
    {
        JewelsController.Instance.allowPlayerSwap = false;
        var j = JewelsController.Instance.levelMap.GetJewelById(jewelId);
        var f = JewelsController.Instance.levelMap.GetFieldByJewelId(jewelId);

        GameLevelController.Instance.keyPartsCollected++;
        JewelsController.Instance.levelMap.AddScores(f.fManager.tr.localPosition, Config.amulet_piece_getting_score);
        JewelsController.Instance.levelMap.FreeAmulet(f, j);


        JewelsController.Instance.WaitAndRepositionJewels();
    }

    public void BreakIceByBooster()
    {
        Unfroze();
    }

    public void UnlockByBooster()
    {
        Unlock();
    }

    public void KillByColorBox()
    {
        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_hyper_cube_lightning);
        JewelsController.Instance.levelMap.AddScores(tr.localPosition, Config.score_explodedGem);

        var kjm = gameObject.AddComponent<KillJewelManager>();
        kjm.jewelManager = this;
        kjm.killType = "bycolorbox";
        kjm.DoStart();
    }

    /// <summary>
    /// Plays only the colorbox effect, with no score.
    /// </summary>
    public void ColorBoxEffect()
    {
        UDebug.Log(string.Empty);
        var kjm = gameObject.AddComponent<KillJewelManager>();
        kjm.jewelManager = this;
        kjm.killType = "bycolorbox";
        kjm.DoEffectOnly();
    }

    /// <summary>
    /// Does nothing and returns false while the map still holds jewelId. Otherwise it removes the
    /// manager entries under both jewelId and id, recycles the view and returns true. For example,
    /// jewelId 7 missing and id 9 removes keys 7 and 9. Any exception from Recycle is caught and
    /// discarded.
    /// </summary>
    public bool Sanitize(int id)
    {
        if (!JewelsController.Instance.levelMap.jewels.ContainsKey(jewelId))
        {
            JewelsController.Instance.levelMap.jewelsManagers.Remove(jewelId);
            JewelsController.Instance.levelMap.jewelsManagers.Remove(id);

            try
            {
                this.Recycle();
            }
            catch (Exception)
            {
            }
            return true;
        }
        return false;
    }

    #region PRIVATE METHODS

    private void CheckDragAllowed()
    {
        isDragAllowed = JewelsController.Instance.IsJewelDraggable(Jewel);
    }

    /// <summary>
    /// The larger axis wins, and a tie goes to the vertical axis because the test is strict. Screen
    /// y and grid y run opposite ways. For example, a drag of (30, −10) targets (x+1, y), and (−5,
    /// 40) targets (x, y−1).
    /// </summary>
    private void DoDragToNeighbor()
    {
        float dragX = totalDragDelta.x;
        float dragY = totalDragDelta.y;

        if (Mathf.Abs(dragX) > Mathf.Abs(dragY))
            dragY = 0;
        else
            dragX = 0;

        int stepX = 0;
        int stepY = 0;

        if (dragX > 0)
            stepX = 1;
        if (dragX < 0)
            stepX = -1;
        if (dragY > 0)
            stepY = -1;
        if (dragY < 0)
            stepY = 1;

        var jewel = JewelsController.Instance.levelMap.GetJewelById(jewelId);
        if (jewel == null)
        {
            UDebug.LogError("Jewel is NULL by this.jewelId = " + jewelId);
            return;
        }
        var f = JewelsController.Instance.levelMap.GetFieldById(jewel.fieldId);
        if (f == null)
        {
            UDebug.LogError("Field is NULL by j.fieldId = " + jewel.fieldId);
            return;
        }
        int newX = f.x + stepX;
        int newY = f.y + stepY;

        var targetField = JewelsController.Instance.levelMap.GetFieldByCoordinates(newX, newY);

        bool canSwapTarget = true;
        // Outside the swap booster, the target must exist, not be blocked and hold a draggable
        // piece. In booster swap mode canSwapTarget stays true, but the target must still exist
        // and hold a piece.
        if (!JewelsController.Instance.boosterSwapMode)
        {
            if (targetField != null && !targetField.blocked)
                canSwapTarget = JewelsController.Instance.IsJewelDraggable(
                JewelsController.Instance.levelMap.GetJewelById(targetField.JewelId()));
            else
                canSwapTarget = false;
        }


        if (targetField != null && targetField.JewelId() >= 0 && canSwapTarget)
        {
            // If the drag has turned towards a different neighbour, the one swapped before is sent
            // back to its field first.
            if (changedWithJewelId >= 0 && changedWithJewelId != targetField.JewelId())
            {
                var field = JewelsController.Instance.levelMap.GetFieldByJewelId(changedWithJewelId);
                JewelsController.Instance.SwapJewelWithAnim(field.JewelId(), field.id);
                changedWithJewelId = -1;
            }

            // Starts a new tentative swap: this view moves to the target cell, the neighbour moves
            // to this piece's field, its id is recorded and the 0.2 s resolution timer starts.
            if (changedWithJewelId == -1)
            {
                AnimateTo(targetField.fManager.tr.localPosition);

                JewelsController.Instance.SwapJewelWithAnim(targetField.JewelId(), jewel.fieldId);
                changedWithJewelId = targetField.JewelId();

                StartCoroutine(CheckDrugResult());
            }
        }
    }

    /// <summary>
    /// Offsets the piece from its home cell by the drag, clamped per axis to ±fieldSize × 0.1, and
    /// raises it to depth 99. With a cell size of 80, a drag of (20, −3) becomes (8, −3).
    /// </summary>
    private void DoJewelRepositionInHomeField()
    {
        if (inAnimateTo)
            return;
        sprite.depth = 99;

        float dragX = totalDragDelta.x;
        if (dragX > GameController.Instance.fieldSize * maxDeltaForVisualDrug)
            dragX = GameController.Instance.fieldSize * maxDeltaForVisualDrug;
        if (dragX < -  GameController.Instance.fieldSize * maxDeltaForVisualDrug)
            dragX = -GameController.Instance.fieldSize * maxDeltaForVisualDrug;

        float dragY = totalDragDelta.y;
        if (dragY > GameController.Instance.fieldSize * maxDeltaForVisualDrug)
            dragY = GameController.Instance.fieldSize * maxDeltaForVisualDrug;
        if (dragY < - GameController.Instance.fieldSize * maxDeltaForVisualDrug)
            dragY = -GameController.Instance.fieldSize * maxDeltaForVisualDrug;

        var f = JewelsController.Instance.levelMap.GetFieldByJewelId(jewelId);
        transform.localPosition = f.fManager.tr.localPosition + new Vector3(dragX, dragY, 0);
    }
    #endregion
    #region COROUTINES

    /// <summary>
    /// Twenty frames at ×1.02 grow the scale to about 1.486. Twenty at ×0.98 then shrink it to
    /// about 0.992, so the final line snaps it back to one.
    /// </summary>
    IEnumerator ZoomJewel()
    {
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < 20; i++)
        {
            yield return new WaitForEndOfFrame();
            tr.localScale *= 1.02f;
        }
        for (int i = 0; i < 20; i++)
        {
            yield return new WaitForEndOfFrame();
            tr.localScale *= 0.98f;
        }
        tr.localScale = Vector3.one;
    }

    /// <summary>
    /// Copies this piece's colorbox type or bomb flag onto the target piece, adding the matching
    /// score. Both can apply. It then refreshes the target's view, writes the model back into the
    /// map and recycles this view.
    /// </summary>
    void BoosterCreationFinish(int targetJewel)
    {
        var j = JewelsController.Instance.levelMap.GetJewelById(targetJewel);

        if (Jewel.jewelType == JewelTypes.colorbox)
        {
            j.jewelType = JewelTypes.colorbox;
            JewelsController.Instance.levelMap.AddScores(tr.localPosition, Config.score_hiperGem);
        }

        if (Jewel.bomb)
        {
            j.bomb = true;
            JewelsController.Instance.levelMap.AddScores(tr.localPosition, Config.score_powerGem);
        }
        j.jManager.UpdateView();
        JewelsController.Instance.levelMap.jewels[targetJewel] = j;

        this.Recycle();
    }

    /// <summary>
    /// Prepares a red, cell-sized highlight on the under layer at alpha 0, which
    /// DoHintBoosterAnimation then pulses.
    /// </summary>
    public void StartHintBoosterAnimation()
    {
        spriteUnder.spriteName = "field_highlite";
        spriteUnder.alpha = 0;
        spriteUnder.color = Color.red;
        spriteUnder.width = GameLevelController.Instance.fieldSize;
        spriteUnder.height = GameLevelController.Instance.fieldSize;
        spriteUnder.enabled = true;

        StartCoroutine(DoHintBoosterAnimation());
    }

    /// <summary>
    /// The under layer is shared with the fire glow. Delaying the re-enable lets
    /// DoHintBoosterAnimation, which checks enabled every frame, see it off and end before the glow
    /// returns.
    /// </summary>
    public void StopHintBoosterAnimation()
    {
        spriteUnder.enabled = false;
        spriteUnder.color = Color.white;
        if (Jewel.fiery)
            Invoke("EnableSpriteUnder", 0.1f);
    }

    void EnableSpriteUnder()
    {
        spriteUnder.enabled = true;
        spriteUnder.alpha = 1f;
    }

    /// <summary>
    /// Fades from 0 up to 0.5 at one unit per second (about 0.5 s), then down to 0.1, repeating. At
    /// each peak it refreshes the amulet glow time and idle time and clears the regular hint. It
    /// ends within a frame of the layer being disabled.
    /// </summary>
    IEnumerator DoHintBoosterAnimation()
    {
        var speed = 1f;
        do
        {
            while (spriteUnder.alpha < 0.5f)
            {
                yield return new WaitForEndOfFrame();
                spriteUnder.alpha += Time.deltaTime * speed;
                if (spriteUnder.enabled == false)
                    break;
            }

            yield return new WaitForEndOfFrame();
            JewelsController.Instance.amuletsGlowLastTime = Time.realtimeSinceStartup;
            JewelsController.Instance.hintJewelIds = null;
            JewelsController.Instance.lastActionTime = Time.realtimeSinceStartup;
            if (spriteUnder.enabled == false)
                break;

            while (spriteUnder.alpha > 0.1f)
            {
                yield return new WaitForEndOfFrame();
                spriteUnder.alpha -= Time.deltaTime * speed;
                if (spriteUnder.enabled == false)
                    break;
            }
        } while (spriteUnder.enabled);
    }

    /// <summary>
    /// Dims every layer to 0.4 to show the piece cannot be chosen for the active booster.
    /// EnableFromBoosterVisual restores full alpha.
    /// </summary>
    public void DisableFromBoosterVisual()
    {
        var alpha = 0.4f;
        sprite.alpha = alpha;
        spriteTyped.alpha = alpha;
        spriteOver.alpha = alpha;
        spriteOver2.alpha = alpha;
        spriteUnder.alpha = alpha;
    }

    public void EnableFromBoosterVisual()
    {
        var alpha = 1;
        sprite.alpha = alpha;
        spriteTyped.alpha = alpha;
        spriteOver.alpha = alpha;
        spriteOver2.alpha = alpha;
        spriteUnder.alpha = alpha;
    }

    /// <summary>
    /// Sets up one hint cycle. spriteOver2 shows the "_h" variant of the current base image at 55%
    /// of a cell (44 for a cell of 80), and the over holder is enlarged to 1.7.
    /// </summary>
    public void StartHintAnimation()
    {
        spriteUnder.spriteName = "field_highlite";
        spriteUnder.alpha = 0;
        spriteUnder.width = GameLevelController.Instance.fieldSize;
        spriteUnder.height = GameLevelController.Instance.fieldSize;
        spriteUnder.enabled = true;

        spriteOver.alpha = 1;
        spriteOver.width = GameLevelController.Instance.fieldSize;
        spriteOver.height = GameLevelController.Instance.fieldSize;
        spriteOver.enabled = false;
        spriteOverAnim.namePrefix = "hint_";

        spriteOver2.alpha = 0;
        spriteOver2.width = Mathf.RoundToInt(GameLevelController.Instance.fieldSize * 0.55f);
        spriteOver2.height = Mathf.RoundToInt(GameLevelController.Instance.fieldSize * 0.55f);
        spriteOver2.enabled = true;
        spriteOver2.spriteName = sprite.spriteName + "_h";
        spriteOverAnim2.enabled = false;

        overHolder.localScale = Vector3.one * 1.7f;

        StartCoroutine(DoHintAnimation());
    }

    /// <summary>
    /// One cycle: fade in over 0.6 s, wait 0.65 s, fade out, wait 0.6 s, pause 0.4 s, then restart
    /// through StartHintAnimation. After each wait a null hintJewelIds stops the hint, so clearing
    /// it elsewhere ends the hint within one stage.
    /// </summary>
    IEnumerator DoHintAnimation()
    {
        spriteOver.enabled = true;
        spriteOverAnim.enabled = true;
        spriteOverAnim.Reset();
        spriteOverAnim.framesPerSecond = 15;
        spriteOverAnim.loop = false;

        spriteUnder.alpha = 0f;
        spriteOver2.alpha = 0f;

        TweenAlpha.Begin(spriteUnder.gameObject, 0.6f, 0.5f);
        TweenAlpha.Begin(spriteOver2.gameObject, 0.6f, 0.6f);

        yield return new WaitForSeconds(0.65f);

        if (JewelsController.Instance.hintJewelIds == null)
        {
            StopHintAnimation();
            yield break;
        }
        TweenAlpha.Begin(spriteUnder.gameObject, 0.6f, 0);
        TweenAlpha.Begin(spriteOver2.gameObject, 0.6f, 0);

        yield return new WaitForSeconds(0.6f);

        if (JewelsController.Instance.hintJewelIds == null)
        {
            StopHintAnimation();
            yield break;
        }

        yield return new WaitForSeconds(0.4f);

        if (JewelsController.Instance.hintJewelIds == null)
        {
            StopHintAnimation();
            yield break;
        }

        StartHintAnimation();
    }

    /// <summary>
    /// Hides the hint layers and returns the over holder to normal scale. Nothing here restores the
    /// fire glow.
    /// </summary>
    void StopHintAnimation()
    {
        spriteUnder.enabled = false;
        spriteOver.enabled = false;
        spriteOverAnim.enabled = false;

        spriteOver2.enabled = false;
        spriteOverAnim2.enabled = false;

        overHolder.localScale = Vector3.one;
    }

    /// <summary>
    /// Lifts the piece above the board and puts a copy of its image, 15% larger, behind it as a
    /// glow that fades in.
    /// </summary>
    public void StartKeyAnimation()
    {
        sprite.depth = 5000;

        spriteUnder.depth = 4999;
        spriteUnder.spriteName = sprite.spriteName;
        spriteUnder.width = Mathf.RoundToInt(sprite.width * 1.15f);
        spriteUnder.height = Mathf.RoundToInt(sprite.height * 1.15f);
        spriteUnder.enabled = true;
        spriteUnder.alpha = 0;

        StartCoroutine(DoKeyAnimation());
    }

    /// <summary>
    /// Grows at 0.35 scale units per second until x reaches 1.25 (about 0.7 s from 1), while the
    /// glow reaches full alpha in about 0.2 s. It then shrinks until below 1, snaps to one, hides
    /// the glow and restores depths 10 and 9, matching Init's default depth.
    /// </summary>
    IEnumerator DoKeyAnimation()
    {
        var speed = 0.35f;
        do
        {
            _tr.localScale += Vector3.one * Time.deltaTime * speed;
            yield return new WaitForEndOfFrame();
            if (spriteUnder.alpha < 1)
                spriteUnder.alpha += 5 * Time.deltaTime;
        } while (_tr.localScale.x < 1.25f);

        do
        {
            _tr.localScale -= Vector3.one * Time.deltaTime * speed;
            yield return new WaitForEndOfFrame();
        } while (_tr.localScale.x >= 1f);
        _tr.localScale = Vector3.one;

        spriteUnder.enabled = false;

        sprite.depth = 10;
        spriteUnder.depth = 9;
    }

    #endregion
}
