/*
 * Drives the monkey's sprite animations and sets up its weapon holder once. A coroutine started
 * from Start waits for the end of the first frame, then adjusts the holder's scale and position by
 * screen size and device. After one more frame it resets a zero parent scale to one. Update starts
 * idle animations at random, and other code calls the jump and weapon animations. Every animation
 * pushes lastTimeAnim forward, which spaces out the next idle one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonkeyManager : MonoBehaviour {
	public Transform weaponHolder;
	public UISpriteAnimation sAnim;
	bool inAnim = false;
	
	/// <summary>
	/// Each animation sets this 0.1 to 5 s past the current time, so the 2.5 s check in Update
	/// holds the next idle animation back for 2.6 to 7.5 s.
	/// </summary>
	float lastTimeAnim = 0.0f;
	
	void Start () {
		StartCoroutine(FixSize());
	}
	
	IEnumerator FixSize() {
		yield return new WaitForEndOfFrame();
		if (GameController.Instance.dialogsMulty == 1.0f) {
			weaponHolder.transform.localScale *= 1.5f;
		}
		if (Screen.width <= 600) {
			weaponHolder.transform.localScale *= 0.9f;
			weaponHolder.transform.localPosition += new Vector3(20.0f, 10.0f, 0.0f)*GameController.Instance.dialogsMulty;
		}
		if (Screen.width == 720) {
			weaponHolder.transform.localPosition += new Vector3(-24.0f, 0.0f, 0.0f)*GameController.Instance.dialogsMulty;
		}
		// The width checks can all apply: a 1280-pixel screen passes both this test and the next,
		// so the holder moves by (30, 30) times dialogsMulty in total and its scale is multiplied
		// by 0.8.
		if (Screen.width > 1000) {
			weaponHolder.transform.localPosition += new Vector3(20.0f, 20.0f, 0.0f)*GameController.Instance.dialogsMulty;
		}
		if (Screen.width >= 1200) {
			weaponHolder.transform.localPosition += new Vector3(10.0f, 10.0f, 0.0f)*GameController.Instance.dialogsMulty;
			weaponHolder.transform.localScale *= 0.8f;
		}
		if (retinaProAtlasController.realDeviceName == "iPad" || retinaProAtlasController.realDeviceName == "iPad@2x" || (float)Screen.height/(float)Screen.width < 1.4f) {
			weaponHolder.transform.localScale *= 0.65f;
			weaponHolder.transform.localPosition += new Vector3(10.0f, 6.0f, 0.0f)*GameController.Instance.dialogsMulty;
		}
		if (retinaProAtlasController.currentDeviceName == "iPad@2x" && (float)Screen.height/(float)Screen.width >= 1.4f) {
			weaponHolder.transform.localScale *= 0.8f;
			weaponHolder.transform.localPosition += new Vector3(10.0f, 12.0f, 0.0f)*GameController.Instance.dialogsMulty;
		}
		
		yield return new WaitForEndOfFrame();
		if (transform.parent.transform.localScale == Vector3.zero) {
			transform.parent.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
	}
	
	void Update () {		
		// The integer range excludes 50, so the roll is 1 to 49 and only 48 or 49 pass. That is
		// about a 4% chance per frame once the time gap has passed.
		if (Random.RandomRange(1, 50) > 47 && !inAnim && Time.time - lastTimeAnim > 2.5f) {
			DoIddleAnim();
		}
	}
	
	public void DoIddleAnim() {
		sAnim.framesPerSecond = 9;
		sAnim.namePrefix = "monkey_animation_";
		sAnim.Reset();
		lastTimeAnim = Time.time + Random.RandomRange(0.1f, 5.0f);
	}
	
	public void DoJumpAnim() {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_monkey_happy);
		
		GameLevelController.Instance.playArea.weaponManager.EnableCrystal();
		
		sAnim.framesPerSecond = 15;
		sAnim.namePrefix = "monkey_jump_animation_";
		sAnim.Reset();
		lastTimeAnim = Time.time + Random.RandomRange(0.1f, 5.0f);
		
		StartCoroutine(DoJumpAnim2());
	}
	
	/// <summary>
	/// Replays the jump 0.4 s after DoJumpAnim, then turns the crystal off 0.8 s after DoJumpAnim
	/// turned it on.
	/// </summary>
	IEnumerator DoJumpAnim2() {
		yield return new WaitForSeconds(0.4f);
		sAnim.framesPerSecond = 15;
		sAnim.namePrefix = "monkey_jump_animation_";
		sAnim.Reset();
		lastTimeAnim = Time.time + Random.RandomRange(0.1f, 5.0f);
		
		yield return new WaitForSeconds(0.4f);
		
		GameLevelController.Instance.playArea.weaponManager.DisableCrystal();
	}
	
	public void DoWeaponAnim() {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_monkey_throw_bomb);
		
		sAnim.framesPerSecond = 15;
		sAnim.namePrefix = "monkey_weapon_animation_";
		sAnim.Reset();
		lastTimeAnim = Time.time + Random.RandomRange(0.1f, 5.0f);
	}
}
