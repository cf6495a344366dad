using UnityEngine;
using System.Collections;

/// <summary>
/// The monkey's weapon beside the board. Every special piece made (bomb, star bomb, colour box)
/// charges it and makes the monkey jump, lighting the crystal; a full charge throws a bomb that
/// kills a tenth of the board. The last amulet part fires the finishing weapon, which turns the
/// moves left into kills.
/// </summary>
public class WeaponManager : MonoBehaviour {
	public UISprite crystal;
	public UISprite chargeSprite;
	public int chargesToFire = 3;
	
	[HideInInspector]
	public int charge = 0;
	
	void Start () {
		crystal.enabled = false;
		chargeSprite.fillAmount = 0f;
	}
	
	public void Charge(Field field) {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_charging_weapon);
		charge++;
		chargeSprite.fillAmount = (float)charge / chargesToFire;
		GameLevelController.Instance.playArea.monkeyManager.DoJumpAnim();
		
		// Once every amulet part is in, the finishing weapon owns the board, so a full charge waits.
		if (charge >= chargesToFire && GameLevelController.Instance.keyPartsCollected < GameLevelController.Instance.keyParts) {
			charge = 0;
			chargeSprite.fillAmount = 0f;
			DoWeapon(false);
		}
	}
	
	/// <summary>
	/// A charged bomb refills the board after its kills; the finishing one does not, the level
	/// ends after it.
	/// </summary>
	public void DoWeapon(bool finishWeapon) {
		GameLevelController.Instance.playArea.monkeyManager.DoWeaponAnim();
		GameLevelController.Instance.playArea.DoWeapon(!finishWeapon, finishWeapon);
		if (finishWeapon) {
			StartCoroutine(FinishLevelAfterWeapon());
		}
	}
	
	/// <summary>
	/// Waits for the bomb to land and explode and for every move left to become a kill, then for
	/// the kill animations and the counter reset (2 s in WeaponKillJewels), and ends the level.
	/// </summary>
	IEnumerator FinishLevelAfterWeapon() {
		yield return new WaitForEndOfFrame();
		while (GameLevelController.Instance.playArea.weaponSprite.enabled) {
			yield return new WaitForEndOfFrame();
		}
		// A kill whose jewel is already gone takes no move, so the wait for zero gives up after 5 s.
		float waitStart = Time.time;
		while (GameLevelController.Instance.movesLeft > 0 && Time.time - waitStart < 5.0f) {
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(2.5f);
		GameLevelController.Instance.DoLevelFinish();
	}
	
	public void EnableCrystal() {
		crystal.enabled = true;
	}
	
	public void DisableCrystal() {
		crystal.enabled = false;
	}
}
