/*
 * A map loading dialog that, after the base open logic, sets its local z to -90 and keeps x and y.
 */
using UnityEngine;

public class MapLoadingDialog : DialogsParent
{
	public override void InitDialog()
	{
		base.InitDialog();
	}

	public override void DialogOpened()
	{
		base.DialogOpened();
		Vector3 localPosition = base.gameObject.transform.localPosition;
		localPosition.z = -90f;
		base.gameObject.transform.localPosition = localPosition;
	}
}
