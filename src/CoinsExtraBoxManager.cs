/*
 * Fills one purchase tile of BuyCoinsDialog and, on click, passes the pack id to dialog.BuyId.
 * Assigning Extra runs Init, which reads type, so type and dialog must be set before Extra.
 * Disable dims the tile and turns off its collider.
 */
using UnityEngine;

public class CoinsExtraBoxManager : MonoBehaviour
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
	public BuyCoinsDialog dialog;
	
	private Extra _extra;
	public Extra Extra
	{
		get{return _extra;}
		set{_extra = value; Init();}
	}
	
	public void Disable()
	{
		float alpha = 0.4f;
		price.alpha = alpha;
		value.alpha = alpha;
		extraIcon.alpha = alpha;
		background.alpha = alpha;
		buttonTitle.alpha = alpha;
		buttonBackground.alpha = alpha;
		
		// Without the collider the tile gets no further clicks.
		gameObject.GetComponent<BoxCollider>().enabled = false;
	}
	
	void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		
		int id = _extra.id;
		dialog.BuyId(id);
	}
	
	private void Init()
	{
		// Prices are in cents: 199 gives "$1.99". The invariant culture keeps the decimal point on
		// every device.
		price.text = "$" + (_extra.price / 100.0f).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		
		if(type == "lives")
		{
			if(valueIcon != null) valueIcon.enabled = false;
			
			UILocalize loc = value.gameObject.GetComponent<UILocalize>();
			if(loc == null)
			{
				loc = value.gameObject.AddComponent<UILocalize>();
			}
			// Life packs use their id minus 10 in the key, so id 11 gives a key ending in 1.
			loc.key = "Dialogs.BuyExtra.ExtraLiveDescription" + (_extra.id - 10).ToString();
		}
		else
		{
			if(type == "coins")
			{
				if(Config.coinsSlashedPrices.ContainsKey(_extra.id))
				{
					priceOld.text = "$" + Config.coinsSlashedPrices[_extra.id].ToString();
				}
			}
			else if(type == "cash")
			{
			}
			var coinCountFormat = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
			coinCountFormat.NumberDecimalDigits = 0;
			coinCountFormat.NumberGroupSeparator = ",";
			// Always uses the en-US format with commas and no decimals, so 25000 shows as
			// "25,000".
			value.text = string.Format(coinCountFormat, "{0:N}", _extra.value);
		}
		
		
		extraIcon.spriteName = "buy_" + _extra.name + "_" + _extra.id.ToString();
		if(type == "lives")
		{
			extraIcon.spriteName = "buy_" + _extra.name + "_" + (_extra.id - 10).ToString();
		}
		
		// The last assignment wins. For coins, id 3 gives icon 2; id 15 gives 5 and then 4. For
		// lives, id 12 gives 2.
		int icon = _extra.id;
		if(type == "lives") icon -= 10;
		if(icon == 15) icon = 5; //unlock coins
		if(icon == 16) icon = 10; //unlock cash
		
		if(type == "coins")
		{
			icon -= 1;
		}
		extraIcon.spriteName = "buy_" + _extra.name + "_" + icon.ToString();
		
		extraIcon.MakePixelPerfect();
	}
}
