/*
 * Plays the end-of-level sequence: a win or fail sound, a board animation, and two wheels that
 * spin in opposite directions for about two seconds. Show lays out the sprites and starts the
 * board. Update then turns the wheels frame by frame.
 */
using UnityEngine;

public class FinishLevelAnimationManager : MonoBehaviour 
{
	public UIPanel panel;
	public UISprite bigWheelHolder;
	public UISprite bigWheel;
	public UISprite smallWheelHolder;
	public UISprite smallWheel;
	public FinishLevelBoardManager board;

	bool animateWheels = false;
	float totalTimeAnimation = 0f;

	public void Show(bool win = false)
	{
		if(win) {
			SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_level_complete);
		}
		else {
			SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_level_fail);
		}
		panel.enabled = true;

		// Offset by 5 scaled units right and down, and pulled to z -90.
		transform.localPosition = new Vector3(5f * GameController.Instance.dialogsMulty,
		                                      -5f * GameController.Instance.dialogsMulty,
		                                      -90f);

		// MakePixelPerfect resets each sprite to its native size. Doubling the wheels afterwards
		// leaves them at twice that size, e.g. 64 to 128 pixels, so the doubling must come after
		// it.
		bigWheelHolder.MakePixelPerfect();
		bigWheel.MakePixelPerfect();
		smallWheelHolder.MakePixelPerfect();
		smallWheel.MakePixelPerfect();
		bigWheel.width = Mathf.RoundToInt(bigWheel.width * 2);
		bigWheel.height = Mathf.RoundToInt(bigWheel.height * 2);
		smallWheel.width = Mathf.RoundToInt(smallWheel.width * 2);
		smallWheel.height = Mathf.RoundToInt(smallWheel.height * 2);

		// The reference point is half the screen size in NGUI units, with y negated. Holders and
		// wheels sit at fixed offsets from it, scaled by dialogsMulty.
		Vector3 refPos = new Vector3(Screen.width * 0.5f * GameController.Instance.pixelSize, 
		                             -Screen.height * 0.5f * GameController.Instance.pixelSize, 
		                             0f);

		bigWheelHolder.transform.localPosition = refPos;
		bigWheel.transform.localPosition = 
			new Vector3(refPos.x - 51.2f * GameController.Instance.dialogsMulty, 
			            refPos.y + 103f * GameController.Instance.dialogsMulty, 0f);
		smallWheelHolder.transform.localPosition = 
			new Vector3(refPos.x, refPos.y + 273f * GameController.Instance.dialogsMulty, 0f);
		smallWheel.transform.localPosition = 
			new Vector3(refPos.x - 46.4f * GameController.Instance.dialogsMulty, 
			            refPos.y + 381.3f * GameController.Instance.dialogsMulty, 0f);

		board.DoAnimation(win);
		animateWheels = true;
	}

	/// <summary>
	/// The big wheel turns at +100°/s and the small one at -200°/s. Spinning stops once the summed
	/// time passes 2 s, about 200° and -400° in total.
	/// </summary>
	private void Update()
	{
		if(animateWheels) {
			totalTimeAnimation += Time.deltaTime;
			bigWheel.transform.Rotate(new Vector3(0, 0, 100 * Time.deltaTime));
			smallWheel.transform.Rotate(new Vector3(0, 0, -200 * Time.deltaTime));
			if(totalTimeAnimation > 2f) {
				animateWheels = false;
			}
		}
	}
}
