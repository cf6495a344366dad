/*
 * Animates a percentage loading bar. Callers raise currentScore on a 0–100 scale, and Update moves
 * the shown percent and the bar width toward it each frame. Update stays idle until one frame
 * after Start, when the fill step is set.
 */
using UnityEngine;
using System.Collections;

public class LoaderCapsuleManager : MonoBehaviour
{
	//фоновый спрайт
	public UISprite frameBackround;
	//спрайт со шкалой
	public UISprite activeSprite;
	//спрайт с внутренней границей
	public UISprite activeBackSprite;
	//счетчик в процентах
	public UILabel counter;
	//лейбл
	public UILabel loading;
	
	public int		maxScore;
	public int		currentScore;
	
	private float	currentSize;
	public float	activeFillAmount;

	private float	scoreToFillAmount;
	
	private bool	allowUpdate;
	
	// Use this for initialization
	private void Start () 
	{
		currentScore = 0;
		
		currentSize = 0;
		activeFillAmount = 0;
		
		StartCoroutine(StartInOneFrame());
	}
	
	private IEnumerator StartInOneFrame()
	{
		yield return new WaitForEndOfFrame();
		
		float capsuleSize = activeBackSprite.width;
		
		// One percent equals 0.01 of fill, which ties currentSize (a percent) to activeFillAmount
		// (0 to 1).
		scoreToFillAmount = 0.01f;
		
		allowUpdate = true;
	}
	
	public void InitPosition()
	{
		Vector3 pos = new Vector3(0, -GameController.Instance.screenHeight * 0.4f, -20);
		transform.localPosition = pos;
	}
	
	public void Reset()
	{
		currentScore = 0;
		
		currentSize = 0;
		activeFillAmount = 0;
		
		counter.text = Mathf.RoundToInt(currentSize) + "%";
		// At a full fill of 1 the bar width is 444 times dialogsMulty. At zero it is 0.
		activeSprite.width = Mathf.RoundToInt(activeFillAmount * 444 * GameController.Instance.dialogsMulty);
	}
	
	private void Update()
	{
		if(allowUpdate)
		{
			if(activeFillAmount < 1f && currentScore > currentSize)
			{
				float delta = currentScore - currentSize;
				//скорость изменения
				float Velocity = delta / 100 * 50;
				
				float diff = Velocity * scoreToFillAmount;
				// The floor of one percent per frame makes the bar reach its target instead of
				// slowing toward it forever.
				if(diff < scoreToFillAmount) diff = scoreToFillAmount;
				currentSize += diff / scoreToFillAmount;
				
				if(currentSize > 100) currentSize = 100;
				
				counter.text = Mathf.RoundToInt(currentSize) + "%";
				activeFillAmount += diff;
				
				if(activeFillAmount > 1f) activeFillAmount = 1f;
				activeSprite.width = Mathf.RoundToInt(activeFillAmount * 444 * GameController.Instance.dialogsMulty);
			}
		}
	}
}
