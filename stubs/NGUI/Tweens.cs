// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenScale): change a value over time in Update.
using UnityEngine;

[StandIn]
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public float factor;

	protected abstract void Sample(float f);

	protected void Update()
	{
		factor = duration > 0f ? Mathf.Clamp01(factor + Time.deltaTime / duration) : 1f;
		Sample(factor);
		if(factor >= 1f) enabled = false;
	}

	// Gets or adds the tween on the object and starts it from the beginning.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tw = go.GetComponent<T>();
		if(tw == null) tw = go.AddComponent<T>();
		tw.duration = duration;
		tw.factor = 0f;
		tw.enabled = true;
		return tw;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	// The alpha of the widget on the object, else of its panel.
	public float alpha
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if(w != null) return w.alpha;
			UIPanel p = GetComponent<UIPanel>();
			return p != null ? p.alpha : 1f;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if(w != null) w.alpha = value;
			UIPanel p = GetComponent<UIPanel>();
			if(p != null) p.alpha = value;
		}
	}

	protected override void Sample(float f)
	{
		alpha = from + (to - from) * f;
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tw = Begin<TweenAlpha>(go, duration);
		tw.from = tw.alpha;
		tw.to = alpha;
		if(duration <= 0f) tw.Update();
		return tw;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Sample(float f)
	{
		transform.localScale = from + (to - from) * f;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tw = Begin<TweenScale>(go, duration);
		tw.from = go.transform.localScale;
		tw.to = scale;
		if(duration <= 0f) tw.Update();
		return tw;
	}
}
