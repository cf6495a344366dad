/*
 * Forwards this collider's click with its fieldId to manager11.
 */
using UnityEngine;

public class Tutorial11ColliderManager : MonoBehaviour {
	
	public Tutorial11Manager manager11;
	
	public int fieldId;
	
	void OnClick (){	
		manager11.FieldClicked(fieldId);
	}
}
