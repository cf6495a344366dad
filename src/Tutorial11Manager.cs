using UnityEngine;

/// <summary>
/// Receives field clicks from Tutorial11ColliderManager through FieldClicked.
/// </summary>
public class Tutorial11Manager : MonoBehaviour {

	public TutorialPanelManager tutorialManager;

	public void FieldClicked (int field) {
	}

}
