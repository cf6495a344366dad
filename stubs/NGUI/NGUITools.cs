// Stand-in for NGUI's NGUITools helpers and EventDelegate callback lists.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	// A copy of the prefab under the parent, at the parent's origin with unit scale.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Attach(parent, go);
		return go;
	}

	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject("GameObject");
		Attach(parent, go);
		return go;
	}

	private static void Attach(GameObject parent, GameObject go)
	{
		if(parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	// A new child carrying a widget drawn above the widgets already under the parent.
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = 0;
		foreach(UIWidget w in go.GetComponentsInChildren<UIWidget>()) depth = Mathf.Max(depth, w.depth + 1);
		GameObject child = AddChild(go);
		child.name = typeof(T).Name;
		T widget = child.AddComponent<T>();
		widget.depth = depth;
		return widget;
	}

	// Activating also wakes the children when none of them is active; deactivating hides the object.
	public static void SetActive(GameObject go, bool state)
	{
		if(go == null) return;
		if(state) Activate(go.transform);
		else go.SetActive(false);
	}

	private static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for(int i = 0; i < t.childCount; i++)
		{
			if(t.GetChild(i).gameObject.activeSelf) return;
		}
		for(int i = 0; i < t.childCount; i++) Activate(t.GetChild(i));
	}

	public static void MakePixelPerfect(Transform t)
	{
		UIWidget w = t.GetComponent<UIWidget>();
		if(w != null) w.MakePixelPerfect();
		for(int i = 0; i < t.childCount; i++) MakePixelPerfect(t.GetChild(i));
	}

	// Marks an object changed for the editor's save; there is no editor here.
	public static void SetDirty(Object obj)
	{
	}
}

public class EventDelegate
{
	public delegate void Callback();

	public Callback callback;

	public EventDelegate(Callback call)
	{
		callback = call;
	}

	public static void Add(List<EventDelegate> list, Callback callback)
	{
		if(list == null) return;
		foreach(EventDelegate d in list)
		{
			if(d.callback == callback) return;
		}
		list.Add(new EventDelegate(callback));
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if(list == null) return false;
		return list.RemoveAll(d => d.callback == callback) > 0;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if(list == null) return;
		foreach(EventDelegate d in list.ToArray())
		{
			if(d.callback != null) d.callback();
		}
	}
}
