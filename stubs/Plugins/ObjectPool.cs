// Stand-in for the object-pool extension methods (CreatePool, Spawn, Recycle): recycled copies of
// a prefab are kept inactive and handed out again before a new copy is made.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPool
{
	private static readonly Dictionary<GameObject, List<GameObject>> pooled = new Dictionary<GameObject, List<GameObject>>();
	private static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

	public static void CreatePool<T>(this T prefab, int initialSize) where T : Component
	{
		GameObject key = prefab.gameObject;
		if(pooled.ContainsKey(key)) return;
		List<GameObject> list = new List<GameObject>();
		pooled[key] = list;
		for(int i = 0; i < initialSize; i++)
		{
			GameObject go = (GameObject)Object.Instantiate(key);
			go.SetActive(false);
			prefabOf[go] = key;
			list.Add(go);
		}
	}

	// A kept copy if there is one (copies destroyed meanwhile are dropped), else a new one.
	public static T Spawn<T>(this T prefab) where T : Component
	{
		GameObject key = prefab.gameObject;
		List<GameObject> list;
		GameObject go = null;
		if(pooled.TryGetValue(key, out list))
		{
			while(go == null && list.Count > 0)
			{
				go = list[list.Count - 1];
				list.RemoveAt(list.Count - 1);
			}
		}
		if(go == null)
		{
			go = (GameObject)Object.Instantiate(key);
			if(list != null) prefabOf[go] = key;
		}
		go.SetActive(true);
		return go.GetComponent<T>();
	}

	// Deactivates and keeps a pooled copy; anything else is destroyed.
	public static void Recycle<T>(this T obj) where T : Component
	{
		GameObject go = obj.gameObject;
		GameObject key;
		if(prefabOf.TryGetValue(go, out key) && pooled.ContainsKey(key))
		{
			go.SetActive(false);
			if(!pooled[key].Contains(go)) pooled[key].Add(go);
		}
		else
		{
			Object.Destroy(go);
		}
	}
}
