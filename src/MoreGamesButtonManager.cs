/*
 * Button that opens the Promo scene on a short tap and shows a tooltip on a long hold. OnPress
 * records when the press began and, on release, marks the touch long if it lasted over touchTime
 * (0.4 s); OnClick then skips the scene change for a long touch.
 */
using UnityEngine;

public class MoreGamesButtonManager : MonoBehaviour
{
	public TooltipManager tooltip;

	private float touchStarted;

	private bool specialTooltipShowed;

	private bool longTouch;

	private float touchTime = 0.4f;

	private void OnClick()
	{
		GameController.Instance.UserActive();
		if (!longTouch)
		{
			tooltip.Hide();
			NGUITools.SetActive(tooltip.gameObject, false);
			GameController.Instance.backMapPosition = GameController.Instance.mapBackground.transform.localPosition.x;
			SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
			GameController.Instance.UserActive();
			GameController.Instance.LoadLevel("Promo", 0.2f);
		}
	}

	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			touchStarted = Time.time;
		}
		else
		{
			if (Time.time - touchStarted > touchTime)
			{
				longTouch = true;
			}
			else
			{
				longTouch = false;
			}
			touchStarted = 0f;
		}
	}

	private void Update()
	{
		// A touchStarted of 0 means no press is held; the tooltip is shown once the hold passes
		// touchTime and its panel is not already enabled.
		if (touchStarted > 0.0 && !tooltip.panel.enabled && !(Time.time - touchStarted <= touchTime))
		{
			tooltip.SetText("promo_more_games", new string[0], string.Empty, string.Empty);
			tooltip.Show(base.transform.localPosition + new Vector3(-30f, 90f, 0f) * GameController.Instance.dialogsMulty, "right", 2.5f);
		}
	}
}
