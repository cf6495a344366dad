/*
 * Passes presses on a story icon to the tooltip manager. Each click marks the user active; a click
 * the tooltip doesn't take plays the select sound, then shows the linked story or, with none set,
 * logs an error.
 */
using UnityEngine;

public class StoryIconManager : MonoBehaviour
{
	public StoryManager story;

	public CampStoryTrophiesTooltips tooltipManager;

	private void OnPress(bool isDown)
	{
		tooltipManager.OnPress(isDown, base.gameObject);
	}

	private void OnClick()
	{
		GameController.Instance.UserActive();
		if (tooltipManager.OnClick())
		{
			return;
		}
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		if (story != null)
		{
			story.Show();
			return;
		}
		Debug.LogError("[StoryIconManager] [OnClick] GameObject [" + base.gameObject.name + "] requires link to StoryManager");
	}
}
