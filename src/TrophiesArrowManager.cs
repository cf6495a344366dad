/*
 * Arrow buttons page the trophies dialog through screens 1 to 4, with direction -1 stepping back
 * and 1 forward. At either end the arrow dims to 0.3 alpha and the screen stays put; for example,
 * forward from 4 gives 5, which is rejected.
 */
using UnityEngine;

public class TrophiesArrowManager : MonoBehaviour {
	public TrophiesDialog dialog;
	public int direction;
	public UISprite sprite;

	public void UpdateVisual() {
		if (direction == -1) {
			if (dialog.currentScreen == 1) {
				sprite.alpha = 0.3f;
			} else {
				sprite.alpha = 1f;
			}
		}

		if (direction == 1) {
			if (dialog.currentScreen == 4) {
				sprite.alpha = 0.3f;
			} else {
				sprite.alpha = 1f;
			}
		}
	}

	void OnClick() {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		int position = dialog.currentScreen;
		position += direction;
		
		if (position < 1 || position > 4) {
			sprite.alpha = 0.3f;
		} else {
			dialog.currentScreen = position;
			dialog.ShowCurrentScreen();
		}
	}
}
