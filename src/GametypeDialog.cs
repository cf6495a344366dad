using UnityEngine;

/// <summary>
/// Game-type chooser that places itself near the bottom edge of the screen.
/// </summary>
public class GametypeDialog : DialogsParent {
	
	public UILabel fbLoginText;
	
	public override void InitDialog() {
		base.InitDialog();
		
		if (GameController.Instance.firstLoader != null) {
		}
	}
	
	public override void DialogOpened() {
		base.DialogOpened();
		Vector3 pos = gameObject.transform.localPosition;
		pos.z = -90;
		// Half the screen height in pixels, times pixelSize, is the bottom edge in local units.
		// Raising it by 200 scaled units keeps the dialog above the edge.
		pos.y = -((Screen.height*0.5f)*GameController.Instance.pixelSize - 200*GameController.Instance.dialogsMulty);
		gameObject.transform.localPosition = pos;
	}
		
	protected override void ResetDialog() {
		if (GameController.Instance.firstLoader != null) {
		}
	}
}
