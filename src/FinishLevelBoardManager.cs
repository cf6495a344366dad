/*
 * Slides the result board down from above the screen when DoAnimation is called. On failure the
 * message sprite becomes the fail text, and when the slide ends the board object drops off the
 * bottom of the screen. The first call also enlarges the back sprite and side lines one frame
 * later.
 */
using UnityEngine;
using System.Collections;

public class FinishLevelBoardManager : MonoBehaviour
{
	public GameObject board;
	public UILabel messageLabel;
	public UISprite messageSprite;
	public UISprite boardBackSprite;
	public UISprite leftLine;
	public UISprite rightLine;
	
	private bool result;
	private bool sizeFixed;
	
	public void DoAnimation(bool result)
	{
		this.result = result;
		if(!this.result)
		{
			messageSprite.spriteName = "complete_text_fail";
			messageSprite.MakePixelPerfect();
		}
		
		// Example: with Screen.height 960, pixelSize 1 and dialogsMulty 1, the board starts at y
		// 780 and stops at y 100.
		Vector3 fromPosition = new Vector3(0, Screen.height * .5f * GameController.Instance.pixelSize + 300 * GameController.Instance.dialogsMulty,0);
		Vector3 toPosition = new Vector3(0, Screen.height * .5f * GameController.Instance.pixelSize - 380 * GameController.Instance.dialogsMulty,0);
		
		transform.localPosition = fromPosition;
		Hashtable iTweenSettings = new Hashtable();
		iTweenSettings.Add("position", toPosition);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("easetype", iTween.EaseType.linear);
		// Speed is in units per second, so the 680-unit drop in the example takes 3.4 s.
		iTweenSettings.Add("speed", 200);
		// iTween calls AnimationFinished by name on this object, so renaming the method breaks the
		// chain.
		iTweenSettings.Add("oncomplete", "AnimationFinished");
		iTweenSettings.Add("oncompletetarget",gameObject);
		
		iTween.MoveTo(gameObject, iTweenSettings);
		
		// The flag applies the enlargement once per component, so repeated calls do not compound
		// it.
		if(!sizeFixed)
		{
			sizeFixed = true;
			StartCoroutine(FixBackSize());
		}
	}
	
	private IEnumerator FixBackSize()
	{
		yield return new WaitForEndOfFrame();
		// Example: a width of 200 becomes 270. The lines grow 1.55 times in height.
		boardBackSprite.width = Mathf.RoundToInt(boardBackSprite.width * 1.35f);
		boardBackSprite.height = Mathf.RoundToInt(boardBackSprite.height * 1.35f);
		
		leftLine.width = Mathf.RoundToInt(leftLine.width * 1.35f);
		leftLine.height = Mathf.RoundToInt(leftLine.height * 1.55f);
		
		rightLine.width = Mathf.RoundToInt(rightLine.width * 1.35f);
		rightLine.height = Mathf.RoundToInt(rightLine.height * 1.55f);
	}
	
	private void AnimationFinished()
	{
		// On success the board stays where the slide stopped.
		if(result) return;
		
		Vector3 toPosition = new Vector3(0, -Screen.height * .5f * GameController.Instance.pixelSize - 600 * GameController.Instance.dialogsMulty,0);
		Hashtable iTweenSettings = new Hashtable();
		iTweenSettings.Add("position", toPosition);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("easetype", iTween.EaseType.linear);
		iTweenSettings.Add("speed", 300);
		iTweenSettings.Add("oncomplete", "AnimationBoardFinished");
		iTweenSettings.Add("oncompletetarget", gameObject);
		
		// Moves the board field rather than this object. With the earlier numbers, the target is y
		// -1080.
		iTween.MoveTo(board, iTweenSettings);
	}
	
	private void AnimationBoardFinished()
	{
	}
}
