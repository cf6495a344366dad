/*
 * Shows a localized tooltip under the camp, story or trophies button after it is held longer than
 * touchTime. OnClick then tells the caller whether the press was long. The buttons forward their
 * press events with themselves as the argument, and Update polls the held time.
 */
using UnityEngine;
using System;

public class CampStoryTrophiesTooltips : MonoBehaviour
{
	public TooltipManager tooltip;
	private float touchTime = 0.4f;
	private float touchStarted = 0;
	private GameObject currentButton;
	private bool longTouch = false;

	// Use this for initialization
	void Start () 
	{
	
	}


	public void OnPress(bool isDown, GameObject button)
	{
		// Set on both down and up, so Update always refers to the last pressed button.
		currentButton = button;
		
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
		}
	}
	
	public bool OnClick()
	{
		GameController.Instance.UserActive();
		
		if(!longTouch)
		{
			tooltip.Hide();
			NGUITools.SetActive(tooltip.gameObject, false);
		}

		// True means a long press, so the caller can skip its normal click action.
		return longTouch;
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()	
	{
		// The tooltip panel being enabled acts as a "shown" flag, so Show runs once per hold.
		if (touchStarted > 0 && tooltip.panel.enabled == false && Time.time - touchStarted > touchTime)
		{
			string text = string.Empty;
			Vector3 pos = Vector3.zero;

			// Names must match exactly. Any other name gives empty text and a zero offset.
			if (currentButton.name == "ButtonCamp")
			{
				text = "button_camp";
				pos = new Vector3(-80, -40, 0);
			}
			if (currentButton.name == "ButtonStory")
			{
				text = "button_story";
				pos = new Vector3(-80, -40, 0);
			}
			if (currentButton.name == "ButtonTrophies")
			{
				text = "button_trophies";
				pos = new Vector3(-80, -40, 0);
			}

			var values = new string[]{};
			tooltip.SetText(text, values, String.Empty, String.Empty);
			tooltip.Show(currentButton.transform.localPosition + pos * GameController.Instance.dialogsMulty, "bottom", 2.5f);
		}
	}
}
