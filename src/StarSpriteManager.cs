/*
 * Moves the star sprite in a straight line toward the top of the screen and destroys it when it
 * arrives.
 */
using UnityEngine;
using System.Collections;

public class StarSpriteManager : MonoBehaviour {
	
	void Start () {		
		float modalHeight = GameController.Instance.screenHeight / 2 - 20 * GameController.Instance.dialogsMulty;		
		// Duration is 0.001 s per unit of vertical distance. A start y of -200 and a modalHeight
		// of 300 give 500 × 0.001 = 0.5 s.
		float moveTime = Mathf.Abs(transform.localPosition.y - modalHeight) * 0.001f;		
		
		UISprite image = GetComponent<UISprite>();
		image.MakePixelPerfect();
				
		Hashtable args = new Hashtable();						
		args.Add("position", new Vector3(40 * GameController.Instance.dialogsMulty, modalHeight, -90));			
		args.Add("islocal", true);
		args.Add("time", moveTime);
		args.Add("easetype", iTween.EaseType.linear);
		args.Add("oncompletetarget", gameObject);
		args.Add("oncomplete", "MoveFinished");
		iTween.MoveTo(gameObject, args);
	}
		
	private void MoveFinished() {
		Destroy (gameObject);
	}
}
