/*
 * A friend icon button that sends one "lives" gift to the friend with id fid. Clicking also hides
 * its sprite, and SetSize scales that sprite to the device's pixel size.
 */
using UnityEngine;

public class FriendIconButtonManager : MonoBehaviour {

	public UISprite sprite;

	[HideInInspector]
	public string fid;

	void OnClick () {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		NGUITools.SetActive(sprite.gameObject, false);

		FacebookController.Instance.SendGiftToUser(fid, "lives", 1);
	}

	public void SetSize () {
		sprite.MakePixelPerfect();
		// The pixel-perfect size is reduced to 70% and scaled by pixelSize. For example, 40 × 0.7
		// × 2 gives 56.
		sprite.width = Mathf.RoundToInt(sprite.width * 0.7f * GameController.Instance.pixelSize);
		sprite.height = Mathf.RoundToInt(sprite.height * 0.7f * GameController.Instance.pixelSize);
	}
}
