/*
 * Turns horizontal drags on the trophies background into changes between screens 1 and 4. Drags
 * count only toward a screen that exists. Once the sum passes 150 units, the handler steps
 * currentScreen and shows it. The collider then stays off for half a second, so one drag flips
 * only one screen.
 */
using UnityEngine;
using System.Collections;

public class TrophiesBackSliderManager : MonoBehaviour {
	
	public TrophiesDialog trophiesDialog;	
	private Vector2 dragTotal;
		
	private IEnumerator InitCollider() {
		yield return new WaitForSeconds(0.5f);
		this.collider.enabled = true;
	}
	
	private void OnDrag(Vector2 delta) {		
		
		if(!collider.enabled) {
			return;
		}
		
		if(delta.x < 0 && trophiesDialog.currentScreen < 4) {	
			dragTotal = dragTotal + delta;
		}
		
		if(delta.x > 0 && trophiesDialog.currentScreen > 1) {	
			dragTotal = dragTotal + delta;
		}		
			
		// Example: a rightward total of 160 on screen 3 moves to screen 2; a leftward total below
		// -150 moves forward one.
		if(dragTotal.x > 150 && trophiesDialog.currentScreen > 1) {	
			trophiesDialog.currentScreen -= 1;
			trophiesDialog.ShowCurrentScreen();
			dragTotal = Vector2.zero;
			collider.enabled = false;
			StartCoroutine(InitCollider());
		}
		
		if(dragTotal.x < -150 && trophiesDialog.currentScreen < 4) {	
			trophiesDialog.currentScreen += 1;
			trophiesDialog.ShowCurrentScreen();
			dragTotal = Vector2.zero;
			collider.enabled = false;
			StartCoroutine(InitCollider());
		}
	}
}
