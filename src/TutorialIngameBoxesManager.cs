using UnityEngine;

/// <summary>
/// In-game tutorial box. A click plays the select sound, marks the user active and reports a "box"
/// click. Drags pass their delta to the panel's BoxDrag.
/// </summary>
public class TutorialIngameBoxesManager : MonoBehaviour {
	
	
	public TutorialPanelManager panelManager;
	
	[HideInInspector]
	public int targetField;
	
	[HideInInspector]
	public string actionStep;
	
	void OnClick (){
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		UDebug.Log("");
		panelManager.BoxClicked(targetField, actionStep, "box");
	}
	
	void OnDrag (Vector2 delta) {
		UDebug.Log("delta = "+delta);
		panelManager.BoxDrag(targetField, actionStep, delta, "box");
	}
	
}
