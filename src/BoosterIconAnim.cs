using UnityEngine;

/// <summary>
/// Pulses the sprite's alpha between 0.1 and 1.0 as a triangle wave.
/// </summary>
public class BoosterIconAnim : MonoBehaviour {

	public UISprite sprite;

	private float lastAnimDid = 0.0f;
	private float currentAlpha = 0.0f;
	private float animUpdateDelta = 0.05f;
	private float currentDelta = 0.1f;

	// Update is called once per frame
	void Update () {
	
		// Steps 0.1 at most once per 0.05 s and reverses direction at either bound.
		if (Time.time-animUpdateDelta >= lastAnimDid) {
			lastAnimDid = Time.time;
			currentAlpha = currentAlpha+currentDelta;
			if (currentAlpha > 1.0f) {
				currentAlpha = 1.0f;
				currentDelta = currentDelta*-1.0f;
			}
			if (currentAlpha < 0.1f) {
				currentAlpha = 0.1f;
				currentDelta = currentDelta*-1.0f;
			}
			sprite.alpha = currentAlpha;
		}

	}

}
