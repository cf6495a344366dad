/*
 * Moves a pooled star-bomb part to a local point and returns it to its pool on arrival. OnEnable
 * restarts its animation each time it is reused.
 */
using UnityEngine;
using System.Collections;

public class StarBombPartManager : MonoBehaviour {
	public UISpriteAnimation spriteAnim;
	
	void OnEnable() {
		spriteAnim.enabled = true;
		spriteAnim.Reset();
	}
	
	public void GoToPoint(Vector3 point) {
		iTween itween = gameObject.GetComponent<iTween>();
		// Any earlier tween still on the object is removed first, so it does not compete with the
		// new one.
		if (itween != null) {
			DestroyImmediate(itween);
		}
		
		Hashtable iTweenSettings = new Hashtable();
		iTweenSettings.Add("position", point);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("easetype", iTween.EaseType.easeInCubic);
		iTweenSettings.Add("speed", 450);
		iTweenSettings.Add("oncomplete", "AnimateFinished");
		iTweenSettings.Add("oncompletetarget", gameObject);
		
		iTween.MoveTo(gameObject, iTweenSettings);
	}
	
	void AnimateFinished() {
		this.Recycle();
	}
}
