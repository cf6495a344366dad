// Stand-in for NGUI's controls (UIToggle, UIScrollBar, UIGrid, UIScrollView, UIDragScrollView,
// UIDragObject, UISpriteAnimation): they keep their values and move transforms; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

[StandIn]
public class UIToggle : MonoBehaviour
{
	public bool value;
}

[StandIn]
public class UIScrollBar : MonoBehaviour
{
	public UIWidget foregroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	private float mValue;

	// 0..1; a change runs onChange.
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if(v == mValue) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}

	// A drag along the bar: 100 pixels of it are the whole range.
	void OnDrag(Vector2 delta)
	{
		value += delta.x / 100f;
	}
}

[StandIn]
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Update()
	{
		if(repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// Lays the active children out one cell apart, in a row or a column.
	public void Reposition()
	{
		int i = 0;
		for(int c = 0; c < transform.childCount; c++)
		{
			Transform t = transform.GetChild(c);
			if(!t.gameObject.activeSelf) continue;
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * i, 0f, z) : new Vector3(0f, -cellHeight * i, z);
			i++;
		}
	}
}

[StandIn]
public class UIScrollView : MonoBehaviour
{
	public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }

	public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;

	// Moves the view's content: the panel moves and its clip region moves back the other way.
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel panel = GetComponent<UIPanel>();
		if(panel != null)
		{
			Vector4 clip = panel.clipRange;
			clip.x -= relative.x;
			clip.y -= relative.y;
			panel.clipRange = clip;
		}
	}
}

[StandIn]
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void OnDrag(Vector2 delta)
	{
		if(scrollView != null) scrollView.MoveRelative(new Vector3(delta.x, delta.y, 0f));
	}
}

[StandIn]
public class UIDragObject : MonoBehaviour
{
	public Transform target;
	public Vector3 dragMovement = Vector3.one;
	public UIPanel panelRegion;
	private bool mPressed;

	void OnPress(bool pressed)
	{
		mPressed = pressed;
	}

	void OnDrag(Vector2 delta)
	{
		if(!mPressed || target == null) return;
		target.localPosition += new Vector3(delta.x * dragMovement.x, delta.y * dragMovement.y, 0f);
	}

	// Ends the drag in progress: later moves of the same press are ignored.
	public void CancelMovement()
	{
		mPressed = false;
	}

	// Moves the target back so its widgets cover the panel's clip region where they can.
	public void CheckBounds()
	{
		if(target == null || panelRegion == null || panelRegion.clipRange.z <= 0f) return;
		Vector4 clip = panelRegion.clipRange;
		Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
		Grow(target, target.localPosition, target.localScale, ref min, ref max);
		if(min.x > max.x) return;
		Vector3 pos = target.localPosition;
		pos.x += Offset(min.x, max.x, clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f);
		pos.y += Offset(min.y, max.y, clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f);
		target.localPosition = pos;
	}

	private static float Offset(float min, float max, float clipMin, float clipMax)
	{
		if(max - min < clipMax - clipMin) return 0f;
		if(min > clipMin) return clipMin - min;
		if(max < clipMax) return clipMax - max;
		return 0f;
	}

	private static void Grow(Transform t, Vector3 pos, Vector3 scale, ref Vector2 min, ref Vector2 max)
	{
		UIWidget w = t.GetComponent<UIWidget>();
		if(w != null)
		{
			float hw = w.width * scale.x * 0.5f, hh = w.height * scale.y * 0.5f;
			min = new Vector2(Mathf.Min(min.x, pos.x - hw), Mathf.Min(min.y, pos.y - hh));
			max = new Vector2(Mathf.Max(max.x, pos.x + hw), Mathf.Max(max.y, pos.y + hh));
		}
		for(int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			if(!c.gameObject.activeSelf) continue;
			Vector3 p = c.localPosition;
			Grow(c, pos + new Vector3(p.x * scale.x, p.y * scale.y, 0f), new Vector3(scale.x * c.localScale.x, scale.y * c.localScale.y, 1f), ref min, ref max);
		}
	}
}

[StandIn]
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;
	// Stands in for the atlas: how many sprites carry the prefix.
	public int frames = 8;
	private bool mActive = true;
	private int mIndex;
	private float mDelta;

	public bool isPlaying { get { return mActive; } }

	// Starts again from the first frame.
	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		Show();
	}

	void Update()
	{
		if(!mActive || framesPerSecond <= 0 || frames <= 0) return;
		mDelta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		while(mActive && mDelta >= rate)
		{
			mDelta -= rate;
			if(++mIndex >= frames)
			{
				mIndex = 0;
				mActive = loop;
			}
		}
		Show();
	}

	private void Show()
	{
		UISprite sprite = GetComponent<UISprite>();
		if(sprite != null) sprite.spriteName = namePrefix + mIndex;
	}
}
