/*
 * A story arrow button that moves direction slides through StoryManager.SlideBy on click.
 */
using UnityEngine;

public class StorySlideButton : MonoBehaviour {
	
	public StoryManager sm;
	public int direction;
	
	private void OnClick() {
		sm.SlideBy(direction);
	}
}
