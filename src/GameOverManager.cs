/*
 * Plays the game-over sequence and then returns to the map. Show slides the two title sprites in
 * from opposite sides to their placed positions. At the same time it moves the hunter sprite
 * across the whole screen. After four seconds it stops the music, loads MapScene and destroys this
 * dialog. The final positions are read from the scene layout before anything is moved, so the
 * tweens end where the sprites were placed.
 */
using System.Collections;
using UnityEngine;

public class GameOverManager : MonoBehaviour {

	public UISprite textGame;
	public UISprite textOver;
	public UISprite hunter;
	public UILocalize description;

	void Start () {
		DialogsController.Instance.InitDialogToScreen(gameObject);
		StartCoroutine(Show());
	}

	IEnumerator Show () {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_level_fail);

		Vector3 gameFinishPosition = textGame.transform.localPosition;
		Vector3 overFinishPosition = textOver.transform.localPosition;
		textGame.enabled = true;
		textOver.enabled = true;
		// "Game" starts half a screen to the left and "over" half a screen to the right. Both
		// return in 0.9 seconds with an elastic ease.
		textGame.transform.localPosition -= new Vector3(GameController.Instance.screenWidth / 2, 0f, 0f);
		textOver.transform.localPosition += new Vector3(GameController.Instance.screenWidth / 2, 0f, 0f);
		Hashtable iTweenSettings = new Hashtable();
		iTweenSettings.Add("position", gameFinishPosition);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 0.9f);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);
		iTween.MoveTo(textGame.gameObject, iTweenSettings);
		iTweenSettings = new Hashtable();
		iTweenSettings.Add("position", overFinishPosition);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 0.9f);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);
		iTween.MoveTo(textOver.gameObject, iTweenSettings);

		hunter.enabled = true;
		// The hunter starts and ends half a screen plus its own x scale away from its placed
		// position. With a screen width of 960 and a scale of 100, it runs linearly from x−580 to
		// x+580 over 5.5 seconds.
		Vector3 hunterFinishPosition = hunter.transform.localPosition + new Vector3(GameController.Instance.screenWidth / 2 + hunter.transform.localScale.x, 0f, 0f);
		hunter.transform.localPosition -= new Vector3(GameController.Instance.screenWidth / 2 + hunter.transform.localScale.x, 0f, 0f);
		iTweenSettings = new Hashtable();
		iTweenSettings.Add("position", hunterFinishPosition);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 5.5f);
		iTweenSettings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(hunter.gameObject, iTweenSettings);

		// The music stops at 3.5 seconds and the scene loads at 4 seconds, before the 5.5-second
		// hunter tween has finished.
		yield return new WaitForSeconds(3.5f);
		GameController.Instance.currentMusic.Stop();
		yield return new WaitForSeconds(0.5f);
		GameController.Instance.LoadLevel("MapScene");
		Destroy(gameObject);
	}
}
