/*
 * Shows a localized title and message. The caller sets their keys, plus an optional details
 * postfix, on the fields before showing, and InitDialog applies and localizes them.
 */
using UnityEngine;
using System.Collections;

public class SimpleMessageDialog : DialogsParent {

	public UILocalize titleLoc;
	public UILocalize descriptionLoc;
	
	[HideInInspector]
	public string title;
	[HideInInspector]
	public string message;
	[HideInInspector]
	public string messageDetails;
	
	public override void InitDialog() {
		base.InitDialog();

		titleLoc.key = title;
		descriptionLoc.key = message;
		descriptionLoc.postFixValue = messageDetails;
	

		titleLoc.Localize();
		descriptionLoc.Localize();
		
	}

	public override void DialogOpened() {
		base.DialogOpened();

		if (GameController.Instance.sceneName == "level") {
			StartCoroutine(PauseInMoment(true));
		}
	}

	IEnumerator PauseInMoment(bool status = true) {
		yield return new WaitForEndOfFrame();
	}

	protected override void ResetDialog() {
	}

	public override void DoAction(string actionType = "") {

		// Clicks are ignored while dialogClickAllowed is false, so the dialog cannot be closed
		// then.
		if (!dialogClickAllowed) {
			Debug.Log("[Dialog] click NOT allowed");
			return;
		}
		
		DialogsController.Instance.Close(this.gameObject, true);
	}

}
