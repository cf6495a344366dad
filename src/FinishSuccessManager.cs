/*
 * Plays the level-complete sequence in one coroutine. It pops in the nameplate, title, torch and
 * fire with elastic scaling, starts the star rotator, drops in stars according to stars, then
 * stops the music, loads MapScene and destroys itself. Once AnimateFire runs, Update makes the
 * fire flicker in height. A click skips straight to the map load. stars is read late in Show, so
 * it must be set before the sequence reaches the star step.
 */
using UnityEngine;
using System.Collections;

public class FinishSuccessManager : MonoBehaviour
{
	public BackStarRotate backStarRotate;
	public UISprite nameplate;
	public UISprite title;
	public UISprite torch;
	public UISprite fire;
	public UISprite leftStar;
	public UISprite centerStar;
	public UISprite rightStar;
	
	private bool animateFire;
	private float animateFireY;
	/// <summary>
	/// The fire's height change per second. Its sign flips at each bound.
	/// </summary>
	private float animateFireDir = -30;
	
	[HideInInspector]
	public int stars = 1;
	
	// Use this for initialization
	void Start ()
	{
		DialogsController.Instance.InitDialogToScreen(gameObject);
		StartCoroutine(Show());
	}
	
	private IEnumerator Show()
	{
		yield return new WaitForSeconds(0.2f);
		
		Vector3 toScale = nameplate.transform.localScale;
		// Shrinks the nameplate to a tenth of its scene scale times dialogsMulty, then tweens it
		// back over 1.2 s. Scale 1 starts at 0.1 when dialogsMulty is 1.
		nameplate.transform.localScale = new Vector3(toScale.x / 10 * GameController.Instance.dialogsMulty, toScale.y / 10 * GameController.Instance.dialogsMulty, 1);
		nameplate.enabled = true;
		Hashtable iTweenSettings = new Hashtable();
		iTweenSettings.Add("scale", toScale);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 1.2f);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic );
		iTween.ScaleTo(nameplate.gameObject, iTweenSettings);
		
		yield return new WaitForSeconds(0.1f);
		title.enabled = true;
		// The title jolts up by 3 times dialogsMulty for 0.1 s, then returns.
		Vector3 basePosition = title.transform.localPosition;
		yield return new WaitForSeconds(0.1f);
		title.transform.localPosition = basePosition + new Vector3(0,3 * GameController.Instance.dialogsMulty,0);
		yield return new WaitForSeconds(0.1f);
		title.transform.localPosition = basePosition;
		
		toScale = torch.transform.localScale;
		torch.transform.localScale = new Vector3(toScale.x / 10 * GameController.Instance.dialogsMulty, toScale.y / 10 * GameController.Instance.dialogsMulty, 1);
		torch.enabled = true;
		iTweenSettings = new Hashtable();
		iTweenSettings.Add("scale", toScale);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 0.8f);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic );
		iTween.ScaleTo(torch.gameObject, iTweenSettings);
		
		backStarRotate.gameObject.SetActive(true);
		backStarRotate.StartAnim();
		
		yield return new WaitForSeconds(0.2f);
		
		toScale = fire.transform.localScale;
		fire.transform.localScale = new Vector3(toScale.x / 10 * GameController.Instance.dialogsMulty, toScale.y / 10 * GameController.Instance.dialogsMulty, 1);
		fire.enabled = true;
		iTweenSettings = new Hashtable();
		iTweenSettings.Add("scale", toScale);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 0.8f);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic );
		iTween.ScaleTo(fire.gameObject, iTweenSettings);
		
		yield return new WaitForSeconds(0.2f);
		// The flicker centres on the fire's full target scale, not on the shrunken start.
		AnimateFire(toScale);
		
		// One star uses the centre. Two stars use left and right, pushed outward by offsets 1 and
		// -1. Three stars use the centre, then left and right with no offset.
		if(stars == 1 || stars == 3)
		{
			yield return new WaitForSeconds(0.8f);
			ShowStar(centerStar);
		}
		
		if(stars == 2)
		{
			yield return new WaitForSeconds(0.8f);
			ShowStar(leftStar, 1);
			
			yield return new WaitForSeconds(0.8f);
			ShowStar(rightStar, -1);
		}
		
		if(stars == 3)
		{
			yield return new WaitForSeconds(0.8f);
			ShowStar(leftStar, 0);
			
			yield return new WaitForSeconds(0.8f);
			ShowStar(rightStar, 0);
		}
		
		yield return new WaitForSeconds(2);
		GameController.Instance.currentMusic.Stop();
		
		yield return new WaitForSeconds(0.8f);
		
		GameController.Instance.LoadLevel("MapScene", 1f);
		Destroy(gameObject);
	}
	
	void OnClick()
	{
		GameController.Instance.currentMusic.Stop();
		
		GameController.Instance.LoadLevel("MapScene", 1f);
		// Destroying the object also stops Show, so the map loads only once.
		Destroy(gameObject);
	}
	
	private void ShowStar(UISprite star, int correction = 0)
	{
		// Example: a star at (100,0) with scale 50 and correction 1 starts at (150,-40) and ends
		// at (125,0). With correction 0 it rises straight 40 units.
		Vector3 fromPosition = star.transform.localPosition - new Vector3(0f,star.transform.localScale.y * 0.8f,0f) + new Vector3(star.transform.localScale.x * correction,0f,0f);
		Vector3 toPosition = star.transform.localPosition + new Vector3(star.transform.localScale.x * 0.5f * correction,0f,0f);
		
		star.enabled = true;
		star.transform.localPosition = fromPosition;
		Hashtable iTweenSettings = new Hashtable();
		iTweenSettings.Add("position", toPosition);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 0.8f);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);
		iTween.MoveTo(star.gameObject, iTweenSettings);
	}
	
	private void AnimateFire(Vector3 baseScale)
	{
		animateFire = true;
		animateFireY = baseScale.y;
	}
	
	void Update()
	{
		if(animateFire)
		{
			Vector3 scale = fire.transform.localScale;
			// Example: with a base height of 100 and the starting direction of -30, the height
			// grows to 105, then shrinks to 95, taking 1/3 s each way.
			scale.y -= animateFireDir * Time.deltaTime;
			if(scale.y < animateFireY * 0.95f)
			{
				scale.y = animateFireY * 0.95f;
				animateFireDir *= -1;
			}
			if(scale.y > animateFireY * 1.05f)
			{
				scale.y = animateFireY * 1.05f;
				animateFireDir *= -1;
			}
			fire.transform.localScale = scale;
		}
	}
}
