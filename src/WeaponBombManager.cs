/*
 * Animates a pooled weapon bomb. Each activation resets it to an opaque looping bomb animation.
 * Kill switches it to a faded one-shot explosion and recycles the object once that animation stops
 * playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponBombManager : MonoBehaviour {
	public UISprite sprite;
	public UISpriteAnimation anim;
	
	[HideInInspector]
	public int toFieldId = 0;
	
	[HideInInspector]
	public bool finishWeapon = false;
	[HideInInspector]
	public bool doRepositionAfter = false;
	
	void OnEnable() {
		sprite.depth = 2000;
		sprite.alpha = 1.0f;
		sprite.MakePixelPerfect();
		anim.namePrefix = "monkey_bomb_";
		anim.loop = true;
		anim.framesPerSecond = 15;
		anim.Reset();
	}
	
	public void Kill() {
		sprite.alpha = 0.6f;
		anim.loop = false;
		anim.namePrefix = "monkey_boon_bomb_";
		anim.Reset();
		
		StartCoroutine(CheckForAnimEnd());
	}
	
	IEnumerator CheckForAnimEnd() {
		yield return new WaitForEndOfFrame();
		while(anim.isPlaying) {
			yield return new WaitForEndOfFrame();
		}
		
		this.Recycle();
	}
}
