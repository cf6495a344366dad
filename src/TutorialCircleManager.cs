using UnityEngine;

/// <summary>
/// Reports clicks to the tutorial panel with its target field, action step and configurable
/// targetType.
/// </summary>
public class TutorialCircleManager : MonoBehaviour {

	public TutorialPanelManager panelManager;

	[HideInInspector]
	public int targetField;
	
	[HideInInspector]
	public string actionStep;

	[HideInInspector]
	public string targetType;
	
	public void OnClick () {
		panelManager.BoxClicked(targetField, actionStep, targetType);
	}

}
