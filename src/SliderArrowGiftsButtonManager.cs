/*
 * Scrolls the gifts list on click and repeats every 0.2 seconds while held, with each step sized
 * to the number of loaded gifts.
 */
using UnityEngine;

public class SliderArrowGiftsButtonManager : MonoBehaviour {
	
	public GiftsDialog dialog;
	public UIScrollBar scrollBar;	
	public int direction;
	
	private float step = 2F;
	private float touchStarted;
	private float touchDelta = 0.2f;
	
	void OnClick() {
		
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		
		// The divisor is the gift count minus one, floored at 1. With 11 gifts, k is 10 and each
		// click moves 2 × direction / 10 = 0.2.
		float k = dialog.initedGifts.Count - 1;
		if(k < 1) {
			k = 1;
		}
		scrollBar.value = scrollBar.value + step * direction / k;
	}

	private void OnPress(bool isDown){
		if(isDown) {			
			touchStarted = Time.time;
		} else {
			touchStarted = 0;
		}
	}
	
	void Update () {
		if(touchStarted > 0 && (Time.time - touchStarted) >= touchDelta) {
			OnClick();						
			touchStarted = Time.time;			
		}		
	}
}
