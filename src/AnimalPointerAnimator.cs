/*
 * Bobs this object's local Y between its starting height and a point animationDistance times
 * GameController's dialogsMulty above it. It flips direction at each bound, and its speed scales
 * by the same multiplier.
 */
using UnityEngine;

public class AnimalPointerAnimator : MonoBehaviour
{
	private float animationSpeed = 10;
	private float animationDistance = 5;
	private float currentDirection = 1;

	private Vector3 basePosition = Vector3.zero;

	// Use this for initialization
	void Start () 
	{
		// A zero basePosition means "not yet set". Update animates only once it is non-zero.
		if(basePosition == Vector3.zero)
		{
			basePosition = transform.localPosition;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (basePosition != Vector3.zero)
		{
			Vector3 newPosition = transform.localPosition; 
			// With dialogsMulty 1 the top bound is base+5. Past it, Y is clamped back and the
			// direction reverses.
			if (newPosition.y > basePosition.y + animationDistance * GameController.Instance.dialogsMulty)
			{
				currentDirection *= -1;
				newPosition.y = basePosition.y + animationDistance * GameController.Instance.dialogsMulty;
			}
			if (newPosition.y < basePosition.y)
			{
				currentDirection *= -1;
				newPosition.y = basePosition.y;
			}
			newPosition.y += Time.deltaTime * animationSpeed * GameController.Instance.dialogsMulty * currentDirection;
			transform.localPosition = newPosition;
		}
	}
}
