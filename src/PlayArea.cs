/*
 * Owns the play field. It registers itself with GameLevelController, creates object pools, and
 * positions the field for the loaded level map. DoWeapon flies the bomb sprite to areaCenter from
 * a point offset down and left of it. WeaponAnimateFinished then starts the jewel kill in
 * JewelsController and an explosion animation. Unless this is the finishing weapon, the explosion
 * waits until player swaps are allowed again. ShowScores places a pooled score label at a given
 * position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayArea : MonoBehaviour {	
	public UIPanel playAreaPanel;
	public Transform fieldsHolder;
	public FieldManager fieldPrefab;
	public JewelManager jewelPrefab;
	public FlyScoreManager scorePrefab;
	public AmuletManager amuletManager;
	public WeaponManager weaponManager;
	public MonkeyManager monkeyManager;
	public StarBombPartManager starBombPartManager;
	public UISprite weaponSprite;
	public UISpriteAnimation weaponSpriteAnim;
	public WeaponBombManager weaponBombPrefab;
	public TutorialPanelManager tutorialsManager;
	
	[HideInInspector]
	public Vector3 areaCenter;
	
	void Start () {
		GameLevelController.Instance.playArea = this;	
		
		playAreaPanel.enabled = false;
		
		// Creates pools up front: 100 jewels, 12 bombs, 10 scores and 4 star parts.
		jewelPrefab.CreatePool(100);
		weaponBombPrefab.CreatePool(12);
		scorePrefab.CreatePool(10);
		starBombPartManager.CreatePool(4);
	}
	
	public void FixPosition() {		
		int fsize = GameController.Instance.fieldSize;
		
		if (retinaProAtlasController.realDeviceName == "iPad" || retinaProAtlasController.realDeviceName == "iPad@2x" || (float)Screen.height/(float)Screen.width < 1.4f) {
			transform.parent.localScale *= 0.85f;
		}
		
		// With an 8 by 9 map and fieldSize 70, x = -280 + 35 = -245 and y = 315 - 35 = 280.
		transform.localPosition = new Vector3((0 - JewelsController.Instance.levelMap.mapWidth/2f*fsize+fsize/2f), JewelsController.Instance.levelMap.mapHeight/2f*fsize - fsize/2f, 0f);
		fieldsHolder.localPosition = transform.localPosition;
		
		// The same 8 by 9 map at 70 gives (315, -350). This point is both the weapon's tween
		// target and the base of its start point.
		areaCenter = new Vector3(JewelsController.Instance.levelMap.mapWidth/2f*fsize+fsize/2f, -JewelsController.Instance.levelMap.mapHeight/2f*fsize-fsize/2f, 0f);
	}
	
	public void DoWeapon(bool doRepositionAfter = false, bool finishWeapon=false) {
		weaponSprite.enabled = true;
		weaponSprite.depth = 2000;
		weaponSprite.MakePixelPerfect();
		// The start point sits half a screen, in UI units, left of and below areaCenter. It is
		// then moved back 90 right and 400 up, both scaled by dialogsMulty.
		weaponSprite.transform.localPosition = areaCenter + new Vector3(-Screen.width*0.5f*GameController.Instance.pixelSize+90.0f*GameController.Instance.dialogsMulty, -Screen.height*0.5f*GameController.Instance.pixelSize+400.0f*GameController.Instance.dialogsMulty, 0f);
		
		weaponSpriteAnim.namePrefix = "monkey_bomb_";
		weaponSpriteAnim.loop = true;
		weaponSpriteAnim.framesPerSecond = 10;
		weaponSpriteAnim.Reset();
		
		Hashtable iTweenSettings = new Hashtable();
		iTweenSettings.Add("position", areaCenter);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("speed", 300);
		iTweenSettings.Add("oncomplete", "WeaponAnimateFinished");
		iTweenSettings.Add("oncompletetarget", gameObject);
		Hashtable paramsHash = new Hashtable();
		paramsHash.Add("doRepositionAfter", doRepositionAfter);
		paramsHash.Add("finishWeapon", finishWeapon);
		// The two flags travel through iTween's completion parameters and reach
		// WeaponAnimateFinished as a Hashtable.
		iTweenSettings.Add("oncompleteparams", paramsHash);	
		iTween.MoveTo(weaponSprite.gameObject, iTweenSettings);
	}
	
	public void ShowScores(Vector3 position, int scores) {		
		FlyScoreManager newScore = GameLevelController.Instance.playArea.scorePrefab.Spawn();
		newScore.transform.parent = GameLevelController.Instance.playArea.transform;
        newScore.transform.localScale = Vector3.one;
        
        // The pooled label stays inactive while its position and text are set, and is activated
        // again before it flies.
        NGUITools.SetActive(newScore.gameObject, false);
		newScore.transform.localPosition = position - new Vector3(0f, 0f, 3f);
		newScore.label.text = "+" + scores.ToString();
		newScore.label.depth = 3000;
		
		NGUITools.SetActive(newScore.gameObject, true);

		newScore.Fly();
	}
	
	void WeaponAnimateFinished(Hashtable completeParams) {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_monkey_bomb);
		
		StartCoroutine(CheckForWeaponanimFinished((bool)completeParams["finishWeapon"]));
		
		// Without a reposition step, swaps are allowed again at once. Otherwise the explosion
		// coroutine waits until allowPlayerSwap is set elsewhere.
		if (!(bool)completeParams["doRepositionAfter"]) {
			JewelsController.Instance.allowPlayerSwap = true;
		}
		
		StartCoroutine(JewelsController.Instance.WeaponKillJewels((bool)completeParams["doRepositionAfter"], (bool)completeParams["finishWeapon"]));
	}
	
	IEnumerator CheckForWeaponanimFinished(bool finishWeapon) {
		if (!finishWeapon) {
			while(!JewelsController.Instance.allowPlayerSwap) {
				yield return new WaitForEndOfFrame();
			}
		}
		
		weaponSpriteAnim.namePrefix = "monkey_boon_bomb_";
		weaponSpriteAnim.loop = false;
		weaponSpriteAnim.framesPerSecond = 10;
		weaponSpriteAnim.Reset();
		
		// The explosion has 0.3 s to start before the loop waits for isPlaying to turn false. The
		// sprite is hidden only after that.
		yield return new WaitForSeconds(0.3f);
		
		while(weaponSpriteAnim.isPlaying) {
			yield return new WaitForEndOfFrame();
		}
		
		weaponSprite.enabled = false;
	}
}
