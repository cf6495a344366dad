// Stand-in for the AutoFade scene-change helper: fades out (nothing is drawn), loads the scene,
// fades in, then removes itself.
using System.Collections;
using UnityEngine;

[StandIn]
public class AutoFade : MonoBehaviour
{
	public Color color;

	public static void LoadLevel(string level, float fadeOutTime, float fadeInTime, Color color)
	{
		GameObject go = new GameObject("AutoFade");
		DontDestroyOnLoad(go);
		AutoFade fade = go.AddComponent<AutoFade>();
		fade.color = color;
		fade.StartCoroutine(fade.Fade(level, fadeOutTime, fadeInTime));
	}

	private IEnumerator Fade(string level, float fadeOutTime, float fadeInTime)
	{
		yield return new WaitForSeconds(fadeOutTime);
		Application.LoadLevel(level);
		yield return new WaitForSeconds(fadeInTime);
		Destroy(gameObject);
	}
}
