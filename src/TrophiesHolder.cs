/*
 * Lays out one trophy slot in the trophies dialog. Init positions the slot, sizes and rotates the
 * background, and then calls Show. An open item shows its fitted icon, and a closed one shows a
 * localized teaser. Show enables the collider after half a second. Drags switch the dialog between
 * screens 1 and 4 and disable the collider after each switch. Clicks reach the dialog only for
 * open items.
 */
using UnityEngine;
using System.Collections;

public class TrophiesHolder : MonoBehaviour {

	public TrophiesDialog trophiesDialog;

	public UISprite background;
	public UISprite icon;
	public UILocalize backgroundDescription;

	private Vector2 dragTotal;
	private int itemId = 0;
	private bool open = false;
	public void Init (Vector3 pos, string backtype, string backrotation, int item, bool mirror = false) {
		itemId = item;
		open = GameController.Instance.IsTrophiesItemOpen(item);
		transform.localPosition = pos;
		// The icon sits 15 units up by default, but backtype "1" lowers it to 5. All offsets and
		// sizes scale by dialogsMulty.
		icon.transform.localPosition = new Vector3(0.0f, 15.0f, 0.0f)*GameController.Instance.dialogsMulty;
		background.spriteName = "trophies_holder_"+backtype;
		if (backtype == "1") {
			background.width = Mathf.RoundToInt(158.0f*GameController.Instance.dialogsMulty);
			background.height = Mathf.RoundToInt(184.0f*GameController.Instance.dialogsMulty);
			icon.transform.localPosition = new Vector3(0.0f, 5.0f, 0.0f)*GameController.Instance.dialogsMulty;
		} else {
			background.width = Mathf.RoundToInt(174.0f*GameController.Instance.dialogsMulty);
			background.height = Mathf.RoundToInt(168.0f*GameController.Instance.dialogsMulty);
		}
		float rot = 0.0f;
		// Mirroring flips only the background about y, while the icon and text stay unflipped.
		if (mirror) {
			rot = 180.0f;
		}
		// A backrotation other than none, left or right leaves all rotations unchanged.
		if (backrotation == "none") {
			background.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, rot, 0.0f));
			icon.transform.localRotation = Quaternion.identity;
			backgroundDescription.transform.localRotation = Quaternion.identity;
		}
		if (backrotation == "left") {
			background.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, rot, 0.0f));
			icon.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -8.0f));
			backgroundDescription.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -8.0f));
		}
		if (backrotation == "right") {
			background.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, rot, 0.0f));
			icon.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 8.0f));
			backgroundDescription.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 8.0f));
		}
		if (open) {
		    // InitItem must run after the background sizing above, because it fits the icon to the
		    // background size.
		    InitItem(item);
			NGUITools.SetActive(backgroundDescription.gameObject, false);
		} else {
			icon.enabled = false;
			NGUITools.SetActive(backgroundDescription.gameObject, true);
			backgroundDescription.key = "trophy_"+item+"_pre";
		    backgroundDescription.Localize();
		}
	    Show();
	}

	public void Show () {
		transform.localScale = new Vector3(1.3f, 1.3f, 1.0f);
	    NGUITools.SetActive(gameObject, true);
		StartCoroutine(InitCollider());
	}

	private IEnumerator InitCollider () {
		// The collider stays off for 0.5 s after Show, so drags and clicks are ignored meanwhile.
		yield return new WaitForSeconds(0.5f);
		collider.enabled = true;
	}
	
	public void Hide () {
		NGUITools.SetActive(gameObject, false);
	}

	void OnClick () {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		if (open) {
			trophiesDialog.OnItemClick (itemId, transform.localPosition);
		}
	}

	void OnDrag (Vector2 delta) {
		if (!collider.enabled) {
			return;
		}
		// Drags build up only toward a screen that exists: left while below 4, right while above
		// 1.
		if (delta.x < 0.0f) {
			if (trophiesDialog.currentScreen < 4) {
				dragTotal += delta;
			}
		}
		if (delta.x > 0.0f) {
			if (trophiesDialog.currentScreen > 1) {
				dragTotal += delta;
			}
		}
		// Example: three drags of +60 total 180, which passes 150. The dialog then goes back one
		// screen and the total resets.
		if (dragTotal.x > 150.0f) {
			if (trophiesDialog.currentScreen > 1) {
				trophiesDialog.currentScreen--;
				trophiesDialog.ShowCurrentScreen();
				dragTotal = Vector2.zero;
				collider.enabled = false;
			}
		}
		if (dragTotal.x < -150.0f) {
			if (trophiesDialog.currentScreen < 4) {
				trophiesDialog.currentScreen++;
				trophiesDialog.ShowCurrentScreen();
				dragTotal = Vector2.zero;
				collider.enabled = false;
			}
		}
	}

	private void InitItem (int item) {
		icon.enabled = true;
		icon.spriteName = "trophies_"+item.ToString();
		icon.MakePixelPerfect();
		// Scales the icon so its larger side matches 55% of the background's larger side. Example:
		// a 158×184 background gives 101.2. A 200×100 icon then gets rate 0.506 and becomes
		// 101×51.
		float allowWidth = background.width*0.55f;
		float allowHeight = background.height*0.55f;
		float iconWidth = icon.width;
		float iconHeight = icon.height;
		float allow = Mathf.Max(allowWidth, allowHeight);
		float value = Mathf.Max(iconWidth, iconHeight);
		float rate = allow/value;
		icon.width = Mathf.RoundToInt(icon.width*rate);
		icon.height = Mathf.RoundToInt(icon.height*rate);
	}

}
