/*
 * Every 0.2 s, turns the object by one frame's deltaTime times 1500 degrees and toggles the
 * sprite's fillCenter.
 */
using UnityEngine;

public class RotateManager : MonoBehaviour
{
	public UISprite sprite;

	private float lastTime = 0f;

	private float step = 0.2f;

	private void Update()
	{
		if (Time.time - lastTime >= step)
		{
			base.transform.Rotate(Vector3.back * Time.deltaTime * 1500f);
			sprite.fillCenter = !sprite.fillCenter;
			lastTime = Time.time;
		}
	}
}
