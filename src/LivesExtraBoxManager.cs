/*
 * Renders one purchasable offer in the buy-lives dialog and forwards clicks to it. Assigning Extra
 * runs Init, which reads type, so type must be set first. Init formats the price and the value: a
 * localized description for lives offers, or a grouped number with a coin or cash icon for others.
 * It then picks the offer image. OnClick passes the unadjusted extra id to BuyLivesDialog.BuyId.
 * Disable dims the tile and turns off its collider so it no longer receives clicks.
 */
using UnityEngine;
using System.Globalization;

public class LivesExtraBoxManager : MonoBehaviour
{

    public UILabel price;
    public UILabel priceOld;
    public UILabel value;

    public UISprite extraIcon;
    public UISprite valueIcon;
    public UISprite background;
    public UILabel buttonTitle;
    public UISprite buttonBackground;

    [HideInInspector]
    public string type;
    [HideInInspector]
    public BuyLivesDialog dialog;

    private Extra _extra;

    public Extra Extra
    {
        get { return _extra; }
        set { _extra = value; Init(); }
    }

    public void Disable()
    {
        float alpha = .4f;

        price.alpha = alpha;
        value.alpha = alpha;
        extraIcon.alpha = alpha;
        background.alpha = alpha;
        buttonTitle.alpha = alpha;
        buttonBackground.alpha = alpha;

        GetComponent<BoxCollider>().enabled = false;
    }

    void OnClick()
    {
        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
        GameController.Instance.UserActive();

        int extraId = _extra.id;

        dialog.BuyId(extraId);
    }

    void Init()
    {
        // Prices are stored in cents, so 199 becomes "$1.99"; the invariant culture keeps the
        // decimal point the same whatever the device locale.
        price.text = "$" + (_extra.price / 100.0f).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);

        if (type == "lives")
        {
            if (valueIcon != null)
            {
                valueIcon.enabled = false;
            }

            UILocalize localize = value.gameObject.GetComponent<UILocalize>();
            if (localize == null)
            {
                localize = value.gameObject.AddComponent<UILocalize>();
            }

            // Lives offers carry ids offset by 10, so id 12 gives key 2 and "info_livesForDay"; a
            // key outside 1 to 4 leaves the previous localization key in place.
            int key = _extra.id - 10;
            if (key == 1)
            {
                localize.key = "info_livesForWeek";
            }
            if (key == 2)
            {
                localize.key = "info_livesForDay";
            }
            if (key == 3)
            {
                localize.key = "info_additionalSlot";
            }
            if (key == 4)
            {
                localize.key = "info_refill";
            }
        }
        else
        {
            valueIcon.enabled = true;

            if (type == "coins")
            {
                valueIcon.spriteName = "coin_price_icon";
                valueIcon.MakePixelPerfect();
            }
            else if (type == "cash")
            {
                valueIcon.spriteName = "icon_cash_background";
                valueIcon.MakePixelPerfect();
            }
            // A fresh en-US format with no decimals and comma grouping turns 12500 into "12,500".
            NumberFormatInfo fi = new CultureInfo("en-US", false).NumberFormat;
            fi.NumberDecimalDigits = 0;
            fi.NumberGroupSeparator = ",";
            value.text = string.Format(fi, "{0:N}", _extra.value);
        }

        extraIcon.spriteName = "buy_" + _extra.name + "_" + _extra.id.ToString();
        if (type == "lives")
        {
            extraIcon.spriteName = "buy_" + _extra.name + "_" + (_extra.id - 10).ToString();
        }

        // The final sprite name drops the lives offset and maps 15 to 5 and 16 to 10, so a lives
        // offer with id 25 shows "buy_<name>_5".
        int id = _extra.id;
        if (type == "lives")
        {
            id = id - 10;
        }

        if (id == 15) id = 5;
        if (id == 16) id = 10;
        extraIcon.spriteName = "buy_" + _extra.name + "_" + id.ToString();

        extraIcon.MakePixelPerfect();
    }
}
