using UnityEngine;

/// <summary>
/// Pre-level tutorial circle. A click plays the select sound, marks the user active, and reports
/// the field, step and targetType to the pre-level panel.
/// </summary>
public class TutorialPrelevelCircleManager : MonoBehaviour {

	public PreLevelTutorialPanelManager panelManager;

	[HideInInspector]
	public int targetField;
	
	[HideInInspector]
	public string actionStep;

	[HideInInspector]
	public string targetType;
	
	public void OnClick () {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		panelManager.BoxClicked(targetField, actionStep, targetType);
	}

}
