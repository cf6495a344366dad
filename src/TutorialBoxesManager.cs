using UnityEngine;

/// <summary>
/// Tutorial box that reports clicks to the pre-level panel manager as type "box". Its two renderers
/// are shown or hidden together.
/// </summary>
public class TutorialBoxesManager : MonoBehaviour {


	public PreLevelTutorialPanelManager panelManager;

	[HideInInspector]
	public int targetField;

	[HideInInspector]
	public string actionStep;
	
	public Renderer box1;
	public Renderer box2;
	
	void OnClick (){
		panelManager.BoxClicked(targetField, actionStep, "box");
	}

	public void EnableBoxRenderers () {
		box1.enabled = true;
		box2.enabled = true;
	}

	public void DisableBoxRenderers () {
		box1.enabled = false;
		box2.enabled = false;
	}

}
