/*
 * Fills and handles the dialog shown when a booster or camp item is unlocked. Callers set type
 * ("booster" or "camp") and value before InitDialog, which picks the title, description and sprite
 * from them. It then enlarges the GUI sprite to fit a 180×dialogsMulty box. DoAction accepts only
 * "share", which posts the unlock through FacebookController and closes the dialog.
 */
using System;
using UnityEngine;

/// <summary>
/// This class for handling unlocked items dialog
/// </summary>
public class UnlockedItemDialog : DialogsParent
{
    public UILocalize title;
    public UILocalize description;
    public UISprite guiItemSprite;
    public UISprite itemsItemSprite;

    [HideInInspector]
    public string type;
    [HideInInspector]
    public string value;

    /// <summary>
    /// Inits dialog
    /// </summary>
    public override void InitDialog()
    {
        base.InitDialog();

        // booster
        if (type == "booster")
        {
            itemsItemSprite.enabled = false;
            guiItemSprite.enabled = true;

            // These three use the pre-level art, "radiusbomb" uses a jewel sprite, and other
            // boosters use the "ingame_" prefix.
            if (value == "addmoves" || value == "colorbox" || value == "starbomb")
            {
                guiItemSprite.spriteName = "pre-level-" + value;
            }
            else if (value == "radiusbomb")
            {
                guiItemSprite.spriteName = "jewel1_bomb";
            }
            else
            {
                guiItemSprite.spriteName = "ingame_" + value;
            }

            guiItemSprite.MakePixelPerfect();

            title.key = "panel_welldone_title";
            title.Localize();

            description.key = "you_unlocked_booster";
            description.Localize();
        }

        // camp
        if (type == "camp")
        {
            title.key = "share_newTreasure";
            title.Localize();

            description.key = "share_newTreasure_message";
            // The item's localized name fills the description's placeholder.
            description.values = new string[] { Localization.Get("item_" + value + "_name") };
            description.Localize();

            itemsItemSprite.enabled = true;
            guiItemSprite.enabled = false;
            itemsItemSprite.spriteName = "campitem_" + value;
            itemsItemSprite.MakePixelPerfect();

            title.key = "share_newTreasure";
            title.Localize();
        }

        float dialogSpriteSize = 180 * GameController.Instance.dialogsMulty;
        // Resets to native size, so the scaling below always starts from the sprite's own
        // dimensions.
        guiItemSprite.MakePixelPerfect();

        // Enlarges only when both sides are under the box. Example: 90×60 with dialogsMulty 1
        // gives multy 0.5 and a result of 180×120.
        if (guiItemSprite.width < dialogSpriteSize && guiItemSprite.height < dialogSpriteSize)
        {
            float multy = 0;
            if (guiItemSprite.width >= guiItemSprite.height)
            {
                multy = guiItemSprite.width / dialogSpriteSize;
            }
            else
            {
                multy = guiItemSprite.height / dialogSpriteSize;
            }

            guiItemSprite.width = Mathf.RoundToInt(guiItemSprite.width / multy);
            guiItemSprite.height = Mathf.RoundToInt(guiItemSprite.height / multy);
        }
    }
    
    public override void DialogOpened()
    {
        base.DialogOpened();
    }
    
    /// <summary>
    /// Dos the action.
    /// </summary>
    /// <param name='actionType'>
    /// Action type.
    /// </param>
    public override void DoAction(string actionType = "")
    {
        // Ignores actions while the dialog refuses clicks.
        if (!dialogClickAllowed)
        {
            Debug.Log("[Dialog] click NOT allowed");
            return;
        }

        if (actionType == "share")
        {
            Share();
        }
        else
        {
            UDebug.LogWarning("actionType NOT allowed. actionType = " + actionType);
        }
    }

    /// <summary>
    /// Share this instance.
    /// </summary>
    private void Share()
    {
        UDebug.Log("Do Share");

        if (type == "booster")
        {
            FacebookController.Instance.DoUnlockBoosterCall(value);
        }
        if (type == "camp")
        {
            FacebookController.Instance.DoUnlockCampitemCall(value);
        }

        // Closes after sharing, whichever type was shared.
        DialogsController.Instance.Close(gameObject, true);
    }
}
