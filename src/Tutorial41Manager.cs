using UnityEngine;

/// <summary>
/// Passes clicked field ids on to the tutorial panel's Tutorial41FieldAction.
/// </summary>
public class Tutorial41Manager : MonoBehaviour {

	public TutorialPanelManager tutorialManager;

	public void FieldClicked (int field) {
			tutorialManager.Tutorial41FieldAction(field);
	}
}
