// Stand-in for Unity's GameObject, Component and Behaviour: the object tree, components,
// activation with the Awake/OnEnable/OnDisable/OnDestroy calls, and SendMessage/BroadcastMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeField = true;
		internal bool keepOnLoad;
		internal bool isPrefab;
		private Transform mTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] types) : this(name, false)
		{
			foreach(Type t in types) AddComponent(t);
		}

		internal GameObject(string name, bool prefab)
		{
			this.name = name;
			isPrefab = prefab;
			mTransform = new Transform();
			mTransform.gameObject = this;
			components.Add(mTransform);
			Engine.roots.Add(this);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeField; } }

		public bool activeInHierarchy
		{
			get { return activeField && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); }
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		// In a loaded scene (not a prefab and not destroyed).
		internal bool InScene { get { return !destroyed && !mTransform.root.gameObject.isPrefab; } }

		public void SetActive(bool value)
		{
			if(activeField == value) return;
			bool was = activeInHierarchy;
			activeField = value;
			if(was == activeInHierarchy || !InScene) return;
			if(value) Engine.Wake(this);
			else Engine.Sleep(this);
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			foreach(GameObject root in Engine.Roots)
			{
				if(!root.activeInHierarchy) continue;
				GameObject found = FindIn(root, parts, name.StartsWith("/"));
				if(found != null) return found;
			}
			return null;
		}

		private static GameObject FindIn(GameObject go, string[] parts, bool rootOnly)
		{
			if(go.name == parts[0])
			{
				Transform t = go.transform;
				for(int i = 1; i < parts.Length && t != null; i++) t = t.FindChild(parts[i]);
				if(t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			if(rootOnly) return null;
			foreach(Transform child in go.transform.children)
			{
				if(!child.gameObject.activeField) continue;
				GameObject found = FindIn(child.gameObject, parts, false);
				if(found != null) return found;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(string className)
		{
			Type type = Engine.TypeByName(className);
			if(type == null)
			{
				Debug.LogError("AddComponent: no script class named " + className);
				return null;
			}
			return AddComponent(type);
		}

		public Component AddComponent(Type type)
		{
			if(type == typeof(Transform)) return mTransform;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			Engine.Added(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach(Component c in components) if(type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach(Component c in components) if(c.GetType().Name == type && !c.destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }

		public Component[] GetComponents(Type type)
		{
			return components.FindAll(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
		}

		public T GetComponentInChildren<T>() { T[] all = GetComponentsInChildren<T>(); return all.Length > 0 ? all[0] : default(T); }

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var result = new List<Component>();
			Collect(this, type, includeInactive, result);
			return result.ToArray();
		}

		private static void Collect(GameObject go, Type type, bool includeInactive, List<Component> result)
		{
			if(!includeInactive && !go.activeInHierarchy) return;
			result.AddRange(go.GetComponents(type));
			foreach(Transform child in go.transform.children.ToArray()) Collect(child.gameObject, type, includeInactive, result);
		}

		internal static T[] Cast<T>(Component[] list)
		{
			T[] result = new T[list.Length];
			for(int i = 0; i < list.Length; i++) result[i] = (T)(object)list[i];
			return result;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = activeInHierarchy && Deliver(methodName, value);
			if(!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach(GameObject go in Collect(this, new List<GameObject>()))
			{
				if(go.activeInHierarchy && go.Deliver(methodName, value)) received = true;
			}
			if(!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		private static List<GameObject> Collect(GameObject go, List<GameObject> result)
		{
			if(!go.activeInHierarchy) return result;
			result.Add(go);
			foreach(Transform child in go.transform.children) Collect(child.gameObject, result);
			return result;
		}

		// Calls the method on every script of this object; true when one had it.
		private bool Deliver(string methodName, object value)
		{
			bool received = false;
			foreach(Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if(mb != null && !mb.destroyed && Engine.Call(mb, methodName, value, true)) received = true;
			}
			return received;
		}

		internal GameObject CloneTree(Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(name, false);
			map[this] = copy;
			copy.activeField = activeField;
			copy.tag = tag;
			copy.layer = layer;
			Transform t = copy.transform;
			map[mTransform] = t;
			if(parent != null) t.SetParentLocal(parent);
			t.localPosition = mTransform.localPosition;
			t.localRotation = mTransform.localRotation;
			t.localScale = mTransform.localScale;
			foreach(Component c in components)
			{
				if(c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach(Transform child in mTransform.children) child.gameObject.CloneTree(t, map);
			return copy;
		}

		internal void DestroyTree()
		{
			if(destroyed) return;
			foreach(Transform child in mTransform.children.ToArray()) child.gameObject.DestroyTree();
			bool live = InScene && activeInHierarchy;
			foreach(Component c in components.ToArray()) if(!(c is Transform)) c.DestroyComponent(live);
			destroyed = true;
			mTransform.destroyed = true;
			if(mTransform.parent != null) mTransform.parent.children.Remove(mTransform);
			Engine.roots.Remove(this);
		}
	}

	public class Component : Object
	{
		private GameObject mGameObject;

		public GameObject gameObject { get { return mGameObject; } internal set { mGameObject = value; } }
		public Transform transform { get { return mGameObject.transform; } }
		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
		public bool active { get { return mGameObject.active; } set { mGameObject.active = value; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
		public Component GetComponent(string type) { return mGameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return mGameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return mGameObject.GetComponentsInChildren(type, includeInactive); }

		public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { mGameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { mGameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { mGameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value) { mGameObject.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { mGameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { mGameObject.BroadcastMessage(methodName, value, options); }

		internal void DestroyComponent() { DestroyComponent(mGameObject.InScene && mGameObject.activeInHierarchy); }

		// OnDisable and OnDestroy (for a script that had its Awake), then the component is gone.
		internal void DestroyComponent(bool live)
		{
			if(destroyed) return;
			MonoBehaviour mb = this as MonoBehaviour;
			if(mb != null)
			{
				if(mb.enabledState) { mb.enabledState = false; Engine.Call(mb, "OnDisable", null, false); }
				Engine.StopAll(mb);
				if(mb.awoken) Engine.Call(mb, "OnDestroy", null, false);
			}
			destroyed = true;
			mGameObject.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if(enabledField == value) return;
				enabledField = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if(mb == null || !mb.awoken || destroyed || !gameObject.activeInHierarchy || !gameObject.InScene) return;
				if(value && !mb.enabledState) { mb.enabledState = true; Engine.Call(mb, "OnEnable", null, false); }
				else if(!value && mb.enabledState) { mb.enabledState = false; Engine.Call(mb, "OnDisable", null, false); }
			}
		}
	}
}
