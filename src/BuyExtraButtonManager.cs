/*
 * Clicks reach dialog.Buy only while _active is true, which the write-only Active setter mirrors
 * in the sprite's alpha.
 */
using UnityEngine;

public class BuyExtraButtonManager : MonoBehaviour {
	public BuyExtraDialog dialog;
	public UISprite sprite;
	private bool _active = true;
	[HideInInspector]
	public bool Active {
		set {
			_active = value;
			if (value){
				sprite.alpha = 1.0f;
			}
			else {
				sprite.alpha = 0.4f;	
			}
		}
	}
	void OnClick () {
		if (dialog != null){
			if (_active) {
				dialog.Buy ();
			}
		}
		else {
			// Logged on every click while dialog is unassigned, whatever Active holds.
			Debug.LogError ("Need BuyExtraDialog in dialog variable");
		}
	}
}
