// The example's scene-building helpers: what the Unity editor's saved scenes and prefabs hold.
using UnityEngine;

namespace Example
{
	public static class SceneKit
	{
		/// <summary>A new object under parent (a scene root when parent is null).</summary>
		public static GameObject Obj(string name, GameObject parent = null)
		{
			GameObject go = new GameObject(name);
			if(parent != null) go.transform.parent = parent.transform;
			return go;
		}

		/// <summary>A new object under parent holding component T.</summary>
		public static T Obj<T>(string name, GameObject parent = null) where T : Component
		{
			return Obj(name, parent).AddComponent<T>();
		}

		/// <summary>A tutorial's girl panel with its localized description.</summary>
		public static TutorialGirlPanelManager GirlPanel(string name, GameObject parent)
		{
			TutorialGirlPanelManager girl = Obj<TutorialGirlPanelManager>(name, parent);
			girl.description = DialogPrefabs.Loc(girl, "description");
			return girl;
		}

		/// <summary>A prefab: an object outside the scene that Instantiate copies.</summary>
		public static GameObject Prefab(string name)
		{
			return Engine.NewPrefab(name);
		}
	}
}
