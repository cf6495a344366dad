/*
 * Login dialog that moves itself to z -90 once its opening slide ends, replacing the
 * -10-per-dialog depth that Show assigns.
 */
using UnityEngine;

public class FBloginDialog : DialogsParent 
{
	override public void InitDialog()
	{
		base.InitDialog();
	}
	
	// повторное открытие диалога не сбрасывает его позицию сразу, а ждет, пока диалог закроется и заново откроется
	override public void DialogOpened()
	{
		base.DialogOpened();
		
		// град. перезжание фб-логин окна через другое, по z-индексу
		Vector3 pos = this.gameObject.transform.localPosition;
		pos.z = -90;
		this.gameObject.transform.localPosition = pos;
	}
}
