using System.Collections;
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
	public UILabel label;

	private int _counter;

	// The label's own scale, taken before the first animation shrinks it.
	private Vector3 baseSize = Vector3.zero;

	public int Counter
	{
		get
		{
			return _counter;
		}
		set
		{
			if (value != _counter)
			{
				// One animation at a time: a new value takes over from the one still running.
				StopAllCoroutines();
				StartCoroutine(UpdateCountTo(value));
			}
		}
	}

	private void Start()
	{
		_counter = GameController.Instance.scores;
		label.text = GameController.Instance.scores.ToString();
	}

	// The label follows the session score, which a finished level's dialog raises on the map.
	private void Update()
	{
		Counter = GameController.Instance.scores;
	}

	private IEnumerator UpdateCountTo(int newValue)
	{
		float effectTime = 0.7f;
		// Rate per second, so the count reaches the target in 0.7 s. For example, 100 to 170 gives
		// 100 per second.
		float delta = (float)(newValue - _counter) / effectTime;
		float timeStart = Time.time;
		if (baseSize == Vector3.zero)
		{
			baseSize = label.transform.localScale;
		}
		label.transform.localScale *= 0.2f;
		Hashtable iTweenSettings = new Hashtable();
		iTweenSettings.Add("scale", baseSize);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", effectTime);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);
		iTween.ScaleTo(label.gameObject, iTweenSettings);
		float counter = _counter;
		// Stored at once, so a new value set mid-animation counts from this target.
		_counter = newValue;
		do
		{
			counter += delta * Time.deltaTime;
			label.text = Mathf.RoundToInt(counter).ToString();
			yield return new WaitForEndOfFrame();
		}
		while (Time.time < timeStart + effectTime);
		// Snaps to the exact value to hide rounding drift.
		label.text = _counter.ToString();
	}
}
