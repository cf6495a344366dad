/*
 * Animates one amulet piece sprite in two iTween legs. First it shrinks the sprite and grows it
 * while moving outward. Then it shrinks the sprite back to its stored scale while moving it to its
 * parent's local origin. Each leg's completion calls the next method by name. When the last leg
 * ends with every key part collected, a weapon fires and jewel swaps are blocked.
 */
using UnityEngine;
using System.Collections;

public class AmuletAnimator : MonoBehaviour {

	public UISprite sprite;
	private Vector3 finalScale;

	public void AnimateAmulet (Vector3 startPosition) {
		// Setting the world position and then zeroing local z keeps the sprite on its parent's
		// plane.
		sprite.transform.position = startPosition; // put outside amulet frame
		Vector3 localPos = sprite.transform.localPosition;
		localPos.z = 0.0f;
		sprite.transform.localPosition = localPos;
		Vector3 fScale = sprite.transform.localScale;
		sprite.transform.localScale = sprite.transform.localScale*0.2f; // make very small
		finalScale = fScale;
		// Example: an original scale of 1 starts at 0.2 and tweens to 1.6 over one second.
		TweenScale.Begin(sprite.gameObject, 1.0f, fScale*1.6f); // scale bigger
		// The first leg pushes 25×dialogsMulty further out on the sprite's side and halves y. With
		// multy 1, local (100, 80) becomes (125, 40).
		if (localPos.x > 0.0f) {
			localPos.x = localPos.x+25.0f*GameController.Instance.dialogsMulty;
		} else {
			localPos.x = localPos.x-25.0f*GameController.Instance.dialogsMulty;
		}
		localPos.y = localPos.y*0.5f;
		int speedMove = 350;
		if (retinaProAtlasController.realDeviceName == "iPhone@2x") {
			if ((Screen.width == 750)||(Screen.width == 640)) {
				speedMove = 250;
			}
		}
		Hashtable moveArgs = new Hashtable();
		moveArgs.Add("position", localPos);
		moveArgs.Add("islocal",true);
		moveArgs.Add("easetype",iTween.EaseType.linear);//linear
		moveArgs.Add("speed",speedMove);
		// iTween calls the completion method by its name string, so renaming AmuletAnimateStep2
		// breaks the chain.
		moveArgs.Add("oncomplete","AmuletAnimateStep2");
		moveArgs.Add("oncompletetarget",this.gameObject);
		iTween.MoveTo(sprite.gameObject,moveArgs);
	}

	void AmuletAnimateStep2 () {
		TweenScale.Begin(sprite.gameObject, 1.0f, finalScale); // scale normal
		int speedMove = 350;
		if (retinaProAtlasController.realDeviceName == "iPhone@2x") {
			if ((Screen.width == 750)||(Screen.width == 640)) {
				speedMove = 250;
			}
		}
		Hashtable moveArgs = new Hashtable();
		moveArgs.Add("position", Vector3.zero);
		moveArgs.Add("islocal",true);
		moveArgs.Add("easetype",iTween.EaseType.linear);//linear
		moveArgs.Add("speed",speedMove);
		moveArgs.Add("oncomplete","AmuletAnimateFinished");
		moveArgs.Add("oncompletetarget",this.gameObject);
		iTween.MoveTo(sprite.gameObject,moveArgs);
	}

	void AmuletAnimateFinished () {
		if (GameLevelController.Instance.keyPartsCollected == GameLevelController.Instance.keyParts) {
			GameLevelController.Instance.playArea.weaponManager.DoWeapon(true);
			JewelsController.Instance.allowPlayerSwap = false;
		}
	}

}
