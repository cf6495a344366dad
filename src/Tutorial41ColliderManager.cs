/*
 * Forwards this collider's click with its fieldId to manager41.
 */
using UnityEngine;

public class Tutorial41ColliderManager : MonoBehaviour {
	
	public Tutorial41Manager manager41;
	
	public int fieldId;
	
	void OnClick (){
		manager41.FieldClicked(fieldId);
	}
}
