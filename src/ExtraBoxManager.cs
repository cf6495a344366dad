/*
 * Fills one tile of BuyExtraDialog from the assigned Extra: price, amount or lives description,
 * and icon. A click maps the pack id to one of the dialog's checkboxes, clears them all and ticks
 * that one. Disable only dims the tile; clicks still arrive.
 */
using UnityEngine;

public class ExtraBoxManager : MonoBehaviour
{
	public UILabel price;
	public UILabel value;
	
	public UISprite extraIcon;
	public UISprite valueIcon;
	public UISprite background;
	
	[HideInInspector]
	public string type;
	[HideInInspector]
	public BuyExtraDialog dialog;
	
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
	}
	
	void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		
		int id = _extra.id;
		// Folds ids into a small range. Example: 7 becomes 2, 12 becomes 2, and 15 and 16 become
		// 5.
		if(id > 5 && id < 11)
		{
			id -= 5; //"5 coins"
		}
		
		if(id > 10) //lives
		{
			id -= 10; //"1 live"
		}
		
		UIToggle toggle = null;
		
		if(_extra.id == 15)
		{
			id = 5;
		}
		
		if(_extra.id == 16)
		{
			id = 5;
		}
		
		
		if(type == "lives") //lives
		{
			Debug.Log("[ExtraBoxManager] [OnClick] lives - checkbox id = " + (4 - id));
			// Life checkboxes run backwards, as BuyExtraDialog.Buy reads them: life id 4 uses checkBoxes[0].
			toggle = dialog.checkBoxes[4 - id];
		}
		else // boosters
		{
			// Example: booster id 7 gives 2, then 1, so checkBoxes[4] is used. Life id 12 gives 2,
			// so checkBoxes[2] is used.
			if(_extra.id < 14)
			{
				id -= 1;
			}
			Debug.Log("[ExtraBoxManager] [OnClick] boosters - checkbox id = " + (5 - id));
			// Backwards too, so packs 15 and 16 use checkBoxes[0], as Buy reads them.
			toggle = dialog.checkBoxes[5 - id];
		}
		
		// Resetting first leaves exactly one checkbox ticked.
		dialog.ResetCheckboxes();
		toggle.value = true;
	}
	
	private void Init()
	{
		price.text = "$" + (_extra.price / 100.0f).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		
		if(type == "lives")
		{
			if(valueIcon != null) valueIcon.enabled = false;
			
			UILocalize loc = value.gameObject.GetComponent<UILocalize>();
			if(loc == null)
			{
				loc = value.gameObject.AddComponent<UILocalize>();
			}
			loc.key = "Dialogs.BuyExtra.ExtraLiveDescription" + (_extra.id - 10).ToString();
		}
		else
		{
			// Coins and cash differ only in the small value icon. Any other type keeps the current
			// sprite.
			valueIcon.enabled = true;
			if(type == "coins")
			{
				valueIcon.spriteName = "coin_price_icon";
				valueIcon.MakePixelPerfect();
			}
			else if(type == "cash")
			{
				valueIcon.spriteName = "icon_cash_background";
				valueIcon.MakePixelPerfect();
			}
			var coinCountFormat = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
			coinCountFormat.NumberDecimalDigits = 0;
			coinCountFormat.NumberGroupSeparator = ",";
			value.text = string.Format(coinCountFormat, "{0:N}", _extra.value);
		}
		
		
		extraIcon.spriteName = "buy_" + _extra.name + "_" + _extra.id.ToString();
		if(type == "lives")
		{
			extraIcon.spriteName = "buy_" + _extra.name + "_" + (_extra.id - 10).ToString();
		}
		
		// For lives, id 13 gives icon 3. Ids 15 and 16 give 5 and 10.
		int icon = _extra.id;
		if(type == "lives") icon -= 10;
		if(icon == 15) icon = 5; //unlock coins
		if(icon == 16) icon = 10; //unlock cash
		extraIcon.spriteName = "buy_" + _extra.name + "_" + icon.ToString();
		
		extraIcon.MakePixelPerfect();
	}
}
