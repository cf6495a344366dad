/*
 * Moves a scroll bar by 0.1 times direction on each click, and repeats that step every touchDelta
 * seconds while the button stays held.
 */
using UnityEngine;

public class SliderArrowButtonManager : MonoBehaviour {
	
	public UIScrollBar scrollBar;	
	public int direction;
	
	private float step = 0.1F;
	private float touchStarted;
	private float touchDelta = 0.2f;
	
	void OnClick() {		 
		scrollBar.value = scrollBar.value + step * direction;
	}

	private void OnPress(bool isDown){
		if(isDown) {			
			touchStarted = Time.time;
		} else {
			touchStarted = 0;
		}
	}
	
	void Update () {
		// Resetting touchStarted to the current time spaces the repeats touchDelta apart.
		if(touchStarted > 0 && (Time.time - touchStarted) >= touchDelta) {
			OnClick();						
			touchStarted = Time.time;			
		}
		
	}

}
