/*
 * Drives one pre-level booster slot in the level dialog. Init shows the slot as available or
 * locked by comparing the booster's unlock level with both the dialog's level and the user's max
 * level. It also restores a selection remembered in PlayerPrefs under "selectedBooster" plus the
 * type. Taps toggle the selection, adding the booster's coin price to or removing it from
 * GameController's shared selectedBoostersCost unless it was selected as free. Holding longer than
 * touchTime makes Update show a description tooltip, and OnPress marks the press as long so the
 * click that follows is ignored.
 */
using UnityEngine;
using System;

/// <summary>
/// This class for handling booster managing
/// </summary>
public class BoosterIconManager : MonoBehaviour
{
	public LevelDialog levelDialog;
	public UISprite sprite;
	/// <summary>
	/// Seconds a press must last to count as long.
	/// </summary>
	private float touchTime = 0.4f;
	public UILabel priceText;
	public UISprite coin;
	public Boosters boosterType;
	[HideInInspector]
	public bool selected = false;
	private bool isLocked = false;
	
	/// <summary>
	/// Time.time at press-down, or 0 when not pressed. Update treats any value above 0 as "held".
	/// </summary>
	private float touchStarted = 0;
	/// <summary>
	/// Limits the hold tooltip to once per press.
	/// </summary>
	private bool specialTooltipShowed = false;
	public UISprite background;
	public BoxCollider boosterCollider;
	public UIToggle checkbox;
	private bool longTouch = false;
	
	public void Init()
	{
		// The slot is unlocked only if the entry exists and its level is at most both levelID and
		// maxLevel. Example: booster level 5, levelID 6, maxLevel 4 gives a locked slot.
		if (GameController.Instance.boosters.ContainsKey(boosterType.ToString()) 
		    && levelDialog.levelID >= GameController.Instance.boosters[boosterType.ToString()].level
		    && UserController.Instance.maxLevel >= GameController.Instance.boosters[boosterType.ToString()].level)
		{
			priceText.text = GameController.Instance.boosters[boosterType.ToString()].coinsPrice.ToString();
			priceText.enabled = true;
			coin.enabled = true;
			coin.spriteName = "coin_price_icon";
			sprite.alpha = 1f;
			background.alpha = 1f;
			coin.MakePixelPerfect();

			sprite.spriteName = "pre-level-" + boosterType.ToString();
			sprite.MakePixelPerfect();

			background.spriteName = "buy_coins_holder";
			background.MakePixelPerfect();

			isLocked = false;
			
			// Tutorial levels wipe the remembered selection instead of restoring it.
			if(levelDialog.isLevelTutorial)
			{
				PlayerPrefs.SetInt("selectedBooster"+boosterType.ToString(), 0);
			}
			else if(PlayerPrefs.HasKey("selectedBooster"+boosterType.ToString()) &&
			   PlayerPrefs.GetInt("selectedBooster"+boosterType.ToString()) == 1)
			{
				// Select with default arguments is not free, so restoring adds the price to
				// selectedBoostersCost.
				Select();
			}
		}
		else
		{
			priceText.enabled = false;
			coin.enabled = false;
			
			sprite.alpha = 0.5f;
			background.alpha = 0.5f;
			sprite.spriteName = "pre-level-" + boosterType.ToString();
			sprite.MakePixelPerfect();

			background.spriteName = "buy_coins_holder";
			background.MakePixelPerfect();
			isLocked = true;

			if(!PlayerPrefs.HasKey("selectedBooster"+boosterType.ToString()))
			{
				PlayerPrefs.SetInt("selectedBooster"+boosterType.ToString(), 0);
			}

			// A locked slot forgets its remembered selection, so it is not restored on a later
			// Init.
			PlayerPrefs.SetInt("selectedBooster"+boosterType.ToString(), 0);
			selected = false;
			checkbox.value = false;
			background.spriteName = "buy_coins_holder";
		}

		// Hide turns the collider off, so Init turns it back on.
		boosterCollider.enabled = true;

		// Clears the free flag so that later selections are charged again.
		_isFree = false;
	}

	/// <summary>
	/// Inits for tutorial.
	/// </summary>
	public void InitForTutorial()
	{
		// Shows a price of 0 and the "icon_" sprite. It does not touch the selection or the stored
		// flag.
		priceText.text = "0";
		priceText.enabled = true;
		coin.enabled = true;

		sprite.spriteName = "icon_" + boosterType.ToString();
		sprite.MakePixelPerfect();

		background.spriteName = "buy_coins_holder";
		background.MakePixelPerfect();
		isLocked = false;
	}

	/// <summary>
	/// Hide this instance.
	/// </summary>
	public void Hide()
	{
		priceText.enabled = false;
		coin.enabled = false;
		boosterCollider.enabled = false;
		sprite.spriteName = "pre-level-" + boosterType.ToString();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		_isFree = false;
	}
	
	/// <summary>
	/// Raises the click event.
	/// </summary>
	public void OnClick()
	{
		GameController.Instance.UserActive();

		if (isLocked)
		{
			checkbox.value = false;

			// A release after a long press only shows a tooltip, so the click that follows it must
			// not toggle the selection. A type missing from the boosters table has no level to show.
			if(longTouch || !GameController.Instance.boosters.ContainsKey(boosterType.ToString()))
			{
				return;
			}
			// The unlock level fills the tooltip's single placeholder.
			string[] values = new string[] {GameController.Instance.boosters[boosterType.ToString()].level.ToString()};
			levelDialog.tooltip.SetText("unlock_at_level_x", values, String.Empty, String.Empty);
			// Places the tooltip 30 units (scaled by dialogsMulty) above the parent slot.
			levelDialog.tooltip.Show(transform.parent.localPosition + new Vector3(0, 30, 0) * GameController.Instance.dialogsMulty, "top", 2.5f);
		}
		else
		{
			if(longTouch)
			{
				return;
			}


			if (!selected)
			{
				SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_prelevel_booster_select);
				Select(true);
				checkbox.value = true;
			}
			else
			{
				SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
				UnSelect();
				checkbox.value = false;
			}
		}
	}

	public void OnCheckbox()
	{
		// Select and UnSelect set selected before checkbox.value, so a call made after either one
		// finds both equal and returns here.
		if(checkbox.value == selected)
		{
			return;
		}
		OnClick();
	}

	/// <summary>
	/// Clears only the visual selection. PlayerPrefs and selectedBoostersCost stay as they are.
	/// </summary>
	public void Reset()
	{
		selected = false;
		checkbox.value = false;
		background.spriteName = "buy_coins_holder";
		priceText.enabled = true;
		coin.enabled = true;
	}

	/// <summary>
	/// Sticky: once Select sets it true, it stays true until Init or Start clears it, so
	/// unselecting refunds nothing either.
	/// </summary>
	private bool _isFree;

	/// <summary>
	/// Determines if is enought money.
	/// </summary>
	/// <returns><c>true</c> if is enought money; otherwise, <c>false</c>.</returns>
	private bool isEnoughtMoney()
	{
		if (GameController.Instance.coinsButton.Counter >= GameController.Instance.boosters[boosterType.ToString()].coinsPrice)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Select this instance.
	/// </summary>
	public void Select(bool showTooltip = false, bool isFree = false)
	{
		if(!_isFree)
		{
			_isFree = isFree;
		}
	
		if(!PlayerPrefs.HasKey("selectedBooster"+boosterType.ToString()))
		{
			PlayerPrefs.SetInt("selectedBooster"+boosterType.ToString(), 1);
		}
		
		// Marked 1 first; tutorial levels then overwrite it with 0 so nothing is remembered.
		PlayerPrefs.SetInt("selectedBooster"+boosterType.ToString(), 1);
		
		if(levelDialog.isLevelTutorial)
		{
			PlayerPrefs.SetInt("selectedBooster"+boosterType.ToString(), 0);
		}

		UDebug.Log("this._isFree = " + _isFree);

		if(!_isFree)
		{
			// Example: boosters priced 100 and 150 both selected give a cost of 250. UnSelect
			// subtracts the same price. The coin display is then refreshed from UserController.
			GameController.Instance.selectedBoostersCost += GameController.Instance.boosters[boosterType.ToString()].coinsPrice;
			GameController.Instance.coinsButton.Counter = UserController.Instance.Coins;
		}

		selected = true;
		checkbox.value = true;
		background.spriteName = "buy_coins_holder_active";
	}
	
	/// <summary>
	/// UnSelect this instance.
	/// </summary>
	private void UnSelect()
	{
		if(!PlayerPrefs.HasKey("selectedBooster"+boosterType.ToString()))
		{
			UnityEngine.PlayerPrefs.SetInt("selectedBooster"+boosterType.ToString(), 0);
		}
		
		UnityEngine.PlayerPrefs.SetInt("selectedBooster"+boosterType.ToString(), 0);

		if(!_isFree)
		{
			GameController.Instance.selectedBoostersCost -= GameController.Instance.boosters[boosterType.ToString()].coinsPrice;
			GameController.Instance.coinsButton.Counter = UserController.Instance.Coins;
		}

		priceText.enabled = true;
		coin.enabled = true;
		selected = false;
		checkbox.value = false;
		background.spriteName = "buy_coins_holder";
	}
	
	/// <summary>
	/// Raises the press event.
	/// </summary>
	/// <param name='isDown'>
	/// Is down.
	/// </param>
	private void OnPress(bool isDown)
	{
		// A press held from 3.0 to 3.5 s lasts 0.5 > 0.4, so it is long. Release also hides any
		// tooltip.
		if (isDown)
		{
			touchStarted = Time.time;
		}
		else
		{
			if(Time.time - touchStarted > touchTime)
			{
				longTouch = true;
			}
			else
			{
				longTouch = false;
			}

			touchStarted = 0;
			specialTooltipShowed = false;
			levelDialog.tooltip.Hide();
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()	
	{
		// Fires once per hold, as soon as the held time passes touchTime.
		if (touchStarted > 0 && !specialTooltipShowed && Time.time - touchStarted > touchTime)
		{
			specialTooltipShowed = true;

			// Booster types other than these three keep whatever text the tooltip had before.
			var values = new string[]{};
			if (boosterType == Boosters.extra_moves)
			{
				levelDialog.tooltip.SetText("5_extra_moves_tip", values, String.Empty, String.Empty);
			}
			if (boosterType == Boosters.colorbox)
			{
				levelDialog.tooltip.SetText("rainbow_cube_tip", values, String.Empty, String.Empty);
			}
			if (boosterType == Boosters.starbomb)
			{
				levelDialog.tooltip.SetText("3_star_bombs_tip", values, String.Empty, String.Empty);
			}

			levelDialog.tooltip.Show(transform.parent.localPosition + new Vector3(0, 30, 0) * GameController.Instance.dialogsMulty, "top", 2.5f);
		}
	}
}
