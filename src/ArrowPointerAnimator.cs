/*
 * Bobs the arrow sprite between its starting local Y and a point animationDistance times
 * dialogsMulty above it. If the arrow starts away from the origin, animation waits until the end
 * of the first frame, when this object is moved to objBasePosition.
 */
using UnityEngine;
using System.Collections;

public class ArrowPointerAnimator : MonoBehaviour
{
	public UISprite arrow;
	private float animationSpeed = 10;
	private float animationDistance = 5;
	private bool allowAnimation = false;
	private float currentDirection = 1;
	private Vector3 arrowBasePosition;
	/// <summary>
	/// Assigned by other scripts. InitPosition applies it after the first frame ends.
	/// </summary>
	[HideInInspector]
	public Vector3 objBasePosition = Vector3.zero;

	// Use this for initialization
	void Start () 
	{
		arrow.MakePixelPerfect();
		arrowBasePosition = arrow.transform.localPosition;
		
		if (arrowBasePosition != Vector3.zero)
		{
			StartCoroutine(InitPosition());
		}
		else
		{
			allowAnimation = true;
		}
	}
	
	IEnumerator InitPosition()
	{
		// Waiting until the frame ends lets a value assigned later in that same frame still be
		// used.
		yield return new WaitForEndOfFrame();
		transform.localPosition = objBasePosition;
		allowAnimation = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (allowAnimation)
		{
			Vector3 pos = arrow.transform.localPosition; 
			// Same bounce as a pointer: clamp to base+5×dialogsMulty or to base, and reverse
			// direction.
			if (pos.y > arrowBasePosition.y + animationDistance * GameController.Instance.dialogsMulty)
			{
				currentDirection *= -1;
				pos.y = arrowBasePosition.y + animationDistance * GameController.Instance.dialogsMulty;
			}
			if (pos.y < arrowBasePosition.y)
			{
				currentDirection *= -1;
				pos.y = arrowBasePosition.y;
			}
			pos.y += Time.deltaTime * animationSpeed * GameController.Instance.dialogsMulty * currentDirection;
			arrow.transform.localPosition = pos;
		}
	}
}
