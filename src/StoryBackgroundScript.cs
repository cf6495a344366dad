/*
 * Passes horizontal drags on the story background into StoryManager's shared dragTotal. Once the
 * sum passes 150 units, it changes the slide and turns off the manager's collider. ShowSlide turns
 * the collider back on through BackgroundReturned.
 */
using UnityEngine;

public class StoryBackgroundScript : MonoBehaviour {
	
	public StoryManager sManager;

	void OnClick() {
	}
	
	private void OnDrag(Vector2 delta) {
		
		UDebug.Log("delta = " + delta + " | currentSlide = " + sManager .currentSlide + " | this.dragTotal.x = " + sManager .dragTotal.x);	
		
		// The manager's collider is the one a slide change turns off until the slide is shown.
		if(!sManager .collider.enabled) {
			return;
		}
		
		// Leftward drags count only before slide 5 and rightward drags only after slide 1, so no
		// total builds toward a slide that does not exist.
		if(delta.x < 0 && sManager .currentSlide < 5) {	
			sManager .dragTotal = sManager .dragTotal + delta;
		}
		
		if(delta.x > 0 && sManager .currentSlide > 1) {	
			sManager .dragTotal = sManager .dragTotal + delta;
		}		
			
		// A rightward total above 150 goes back one slide; a leftward total below -150 goes
		// forward one.
		if(sManager .dragTotal.x > 150 && sManager .currentSlide > 1) {	
			sManager .SlideBy(-1);
			sManager .dragTotal = Vector2.zero;
			sManager .collider.enabled = false;
		}
		
		if(sManager .dragTotal.x < -150 && sManager .currentSlide < 5) {	
			sManager .SlideBy(1);
			sManager .dragTotal = Vector2.zero;
			sManager .collider.enabled = false;
		}
		
	}	
	
}
