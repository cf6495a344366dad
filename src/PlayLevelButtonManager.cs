/*
 * Play button of a level dialog. Enable and Disable switch its collider and dim or restore the
 * title and background; a click plays a sound, marks the user active and calls
 * LevelDialog.PlayButtonClicked.
 */
using UnityEngine;

public class PlayLevelButtonManager : MonoBehaviour
{
	public LevelDialog levelDialog;

	public UISprite background;

	public UILabel title;

	public BoxCollider buttonCollider;

	public void Enable()
	{
		title.alpha = 1f;
		background.alpha = 1f;
		buttonCollider.enabled = true;
	}

	public void Disable()
	{
		title.alpha = 0.8f;
		background.alpha = 0.7f;
		buttonCollider.enabled = false;
	}

	private void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		levelDialog.PlayButtonClicked();
	}
}
