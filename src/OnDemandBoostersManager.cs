/*
 * Lays out the in-game booster bar once and switches its booster icons between normal and disabled
 * modes. The layout coroutine waits three frames and stretches the bamboo sprite to 1.1 times the
 * screen width. It then scales the parent in steps by screen width, and shrinks it further if the
 * background would leave less than 250 units times dialogsMulty free. While any JewelsController
 * booster mode is on, every icon is disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OnDemandBoostersManager : MonoBehaviour {
	public UISprite background;
	public UISprite bamboo;
	public BoosterIngameIconManager[] boosters;
	
	float stateTestLastTime;
	float stateTestDelta = 1.5f;
	
	void Start () {
		GameLevelController.Instance.onDemandBoosters = this;
		StartCoroutine(InitPositions());
	}
	
	IEnumerator InitPositions() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		bamboo.MakePixelPerfect();
		
		int bWidth = bamboo.width;
		// Ratio of the screen width in UI units to the bamboo's native width. For example, 800 px
		// at pixelSize 1 over a 400-wide sprite gives 2, so the width becomes 880 and the height
		// doubles.
		float delta = Screen.width * GameController.Instance.pixelSize / bWidth;
		bamboo.width = Mathf.RoundToInt( bWidth * delta * 1.1f );
		bamboo.height = Mathf.RoundToInt( bamboo.height * delta ); //Match Sheight to Swidth
		
		if (Screen.width < 500) {
			bamboo.width = Mathf.RoundToInt( bamboo.width * 1.2f ); //Increase bamboo width for smaller screen to stretch ingame booster background
			bamboo.height = Mathf.RoundToInt( bamboo.height * 1.1f ); //Increase bamboo height for smaller screen to stretch ingame booster background
			
			transform.parent.transform.localScale *= 0.9f;
		}
		
		if (Screen.width > 1000) {
			transform.parent.transform.localScale *= 0.9f;
		}
		
		// Screens wider than 1100 px also pass the previous test, so their net factor is 0.9 × 1.1
		// = 0.99.
		if (Screen.width > 1100) {
			transform.parent.transform.localScale *= 1.1f;
		}
		
		float holdersSize = background.width * transform.parent.transform.localScale.x * GameController.Instance.pixelSize;
		if (holdersSize > Screen.width - 250.0f*GameController.Instance.dialogsMulty) {
			// For example, an 800-pixel screen with dialogsMulty 1 and a 600-unit bar has a limit
			// of 550, so the parent scales by 550/600, about 0.92.
			float corrector = (Screen.width - 250.0f*GameController.Instance.dialogsMulty) / holdersSize;
			transform.parent.transform.localScale *= corrector;
		}
	}
	
	public void UpdateBoostersStates() {		
		if (JewelsController.Instance.boosterBombMode || JewelsController.Instance.boosterStealMode || JewelsController.Instance.boosterBreakMode || JewelsController.Instance.boosterUnlockMode || JewelsController.Instance.boosterSwapMode) {
			SetAllDisabledMode();
		} else {
			SetAllNormalMode();
		}
	}
	
	/// <summary>
	/// Only the first icon with a matching name is changed. Passing true marks it available without
	/// changing its current mode.
	/// </summary>
	public void SetAvaiableValue(Boosters bName, bool avaiableValue) {
		for(int a=0;a<boosters.Length;a++) {
			if (boosters[a].boosterName == bName) {
				boosters[a].avaiable = avaiableValue;
				
				if (!avaiableValue) {
					boosters[a].SetDisabledMode();
				}
				
				return;
			}
		}
	}
	
	public void SetAllDisabledMode() {
		for(int a=0;a<boosters.Length;a++) {
			boosters[a].SetDisabledMode();
		}
	}
	
	void SetAllNormalMode() {
		for(int a=0;a<boosters.Length;a++) {
			boosters[a].SetNormalMode();
		}
	}
	
	void SetMode(Boosters bName, string mode) {
		for(int a=0;a<boosters.Length;a++) {
			if (boosters[a].boosterName == bName) {
				if (mode == "active") {
					boosters[a].SetActiveMode();	
				} else if (mode == "normal") {
					boosters[a].SetNormalMode();
				} else if (mode == "disabled") {
					boosters[a].SetDisabledMode();
				}
				return;
			}
		}
	}
}
