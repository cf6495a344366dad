/*
 * Forwards a click on the line's button to its GiftLineManager.
 */
using UnityEngine;

public class GiftLineButtonManager : MonoBehaviour {

	public GiftLineManager man;

	void OnClick () {
		man.DoAction();
	}
}
