using UnityEngine;
using System.Collections;

/// <summary>
/// Pooled "+points" label: rises from where the points were scored, fades out and returns to the
/// pool.
/// </summary>
public class FlyScoreManager : MonoBehaviour {
	public UILabel label;
	public float flyHeight = 60.0f;
	public float flyTime = 0.8f;
	
	public void Fly() {
		label.alpha = 1.0f;
		
		Hashtable iTweenSettings = new Hashtable();
		iTweenSettings.Add("position", transform.localPosition + new Vector3(0f, flyHeight, 0f));
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", flyTime);
		iTweenSettings.Add("easetype", iTween.EaseType.linear);
		iTweenSettings.Add("oncomplete", "FlyFinished");
		iTweenSettings.Add("oncompletetarget", gameObject);
		iTween.MoveTo(gameObject, iTweenSettings);
		
		TweenAlpha.Begin(label.gameObject, flyTime, 0f);
	}
	
	void FlyFinished() {
		this.Recycle();
	}
}
