/*
 * Shows the user's coin balance on a button and registers itself as GameController's coinsButton
 * at start. Each balance update runs as a coroutine that clamps the value, subtracts the cost of
 * the selected boosters, colours the label red if the result is negative, and writes the text. A
 * short press plays a sound and opens the buy-coins dialog. Holding the button longer than
 * touchTime shows a coin tooltip from Update, and the click that follows is ignored.
 */
using UnityEngine;
using System.Collections;

public class CoinsButtonManager : MonoBehaviour
{
	public UILabel label;
	public TooltipManager tooltip;
	
	private bool inAnimation;
	
	/// <summary>
	/// Holds -9999 until Init assigns the real balance 0.1 seconds after Start.
	/// </summary>
	private int _counter = -9999;
	public int Counter
	{
		get
		{
			return _counter;
		}
		set
		{
			// The setter stores nothing directly. On an inactive object the value is dropped,
			// because Unity cannot start a coroutine there.
			if(gameObject != null && gameObject.activeInHierarchy)
			{
				StartCoroutine(UpdateCountTo(value));
			}
		}
	}
	
	private float touchStarted;
	private float touchTime = .4f;
	private bool specialTooltipShowed;
	private bool longTouch;
	
	
	// Use this for initialization
	void Start ()
	{
		GameController.Instance.coinsButton = this;
		StartCoroutine(Init());
		NGUITools.MakePixelPerfect(label.transform);
	}
	
	private IEnumerator Init()
	{
		yield return new WaitForSeconds(0.1f);
		Counter = UserController.Instance.Coins;
		transform.localScale = new Vector3(1.2f,1.2f,1);
	}
	
	private IEnumerator UpdateCountTo(int newValue)
	{
		UDebug.Log("1 newValue = " + newValue);
		// Negative input becomes 0 unless "LevelDialogPhone(Clone)" is open. Example: a balance of
		// 100 with selected boosters costing 150 shows -50 in red.
		if(newValue < 0 && !DialogsController.Instance.openedDialogs.Contains("LevelDialogPhone(Clone)")) newValue = 0;
		UDebug.Log("2 newValue = " + newValue);
		if(GameController.Instance.selectedBoostersCost > 0)
		{
			newValue -= GameController.Instance.selectedBoostersCost;
		}
		UDebug.Log("3 newValue = " + newValue);
		if(newValue < 0)
		{
			label.color = Color.red;
		}
		else
		{
			label.color = new Color(0.28f, 0.18f, 0.03f);
		}
		
		while(inAnimation)
		{
			yield return new WaitForEndOfFrame();
		}
		inAnimation = true;
		_counter = newValue;
		label.text = _counter.ToString();
		inAnimation = false;
	}
	
	void OnPress(bool isDown)
	{
		if (isDown) {
			touchStarted = Time.time;
		} else {
			// Example: a release 0.5 s after the press exceeds 0.4, so longTouch is set and the
			// OnClick that follows returns early.
			if(Time.time - touchStarted > touchTime)
			{
				longTouch = true;
			}
			else
			{
				longTouch = false;
			}
			// Resetting to 0 stops Update from showing the tooltip after the release.
			touchStarted = 0;
		}
	}
	
	#region buttons actions
	void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		
		if(longTouch == true) return;
		
		if(tooltip != null)
		{
			tooltip.Hide();
			NGUITools.SetActive(tooltip.gameObject, false);
		}
		
		if(GameController.Instance.sceneName == "map" && DialogsController.Instance.OpenedDialogs > 0)
		{
			UDebug.LogWarning("new dialog is not allowed now");
			return;
		}
		
		BuyCoinsDialog dialog = DialogsController.Instance.GetBuyExtraDialog();
		DialogsController.Instance.Show(dialog.gameObject, true, true);
	}
	#endregion
	
	#region tooltip
	void Update()
	{
		// Fires only while the button is held, the tooltip panel is hidden and the hold has lasted
		// longer than touchTime. The tooltip offset of 80,-40 is scaled by dialogsMulty.
		if(tooltip != null && touchStarted > 0 && tooltip.panel.enabled == false && Time.time - touchStarted > touchTime) //show tooltip
		{
			tooltip.SetText("coin_icon", new string[]{});
			tooltip.Show(transform.localPosition + new Vector3(80,-40,0) * GameController.Instance.dialogsMulty, "bottom", 2.5f);
		}
	}
	#endregion
}
