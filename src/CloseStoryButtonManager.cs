/*
 * Ends the assigned StoryManager's story when clicked. Awake logs an error if no StoryManager is
 * assigned.
 */
using UnityEngine;

public class CloseStoryButtonManager : MonoBehaviour {
	
	public StoryManager storyManager;

	void Awake()
	{
		if (storyManager == null)
		{
			Debug.LogError("CloseStoryButtonManager NOT inited");
		}
	}
	
	private void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_openClosePanel);
		storyManager.FinishStory();
	}
}
