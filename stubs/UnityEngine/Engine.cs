// Stand-in for what the Unity player itself does: the frame loop (Start, Update, coroutines,
// Invoke, deferred Destroy, scene loads), scenes built by registered builders, prefabs, and the
// Time and Application classes. Engine is stand-in only, for the example program and the tests.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 30f;

		internal struct Invocation
		{
			public MonoBehaviour owner;
			public string methodName;
			public float at, repeat;
		}

		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		private static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static List<KeyValuePair<string, bool>> sceneQueue = new List<KeyValuePair<string, bool>>();
		private static ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		private static List<Component> built;
		private static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		private static Dictionary<string, Type> types = new Dictionary<string, Type>();
		private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		private static double nextFrameAt;

		// Setting realTimeFrames: 1 (default), frames follow the wall clock, 30 a second, as on a
		// device, and a download takes the frames it takes; 0, frames run back to back and a frame
		// waits for a download it yields to.
		public static bool RealTime
		{
			get { return StandInSettings.Get("realTimeFrames", "1") == "1"; }
		}

		// The live roots of the loaded scenes (prefabs are not among them).
		public static List<GameObject> Roots
		{
			get { return roots.FindAll(g => !g.isPrefab && !g.destroyed); }
		}

		public static void AddScene(string name, Action build) { scenes[name] = build; }

		public static GameObject NewPrefab(string name) { return new GameObject(name, true); }

		// Runs an action on the frame loop (safe from any thread).
		public static void Post(Action action) { posted.Enqueue(action); }

		// A GameObject by path from a root, inactive ones included.
		public static GameObject Find(string path)
		{
			string[] parts = path.Split('/');
			foreach(GameObject root in Roots)
			{
				if(root.name != parts[0]) continue;
				Transform t = root.transform;
				for(int i = 1; i < parts.Length && t != null; i++) t = t.FindChild(parts[i]);
				if(t != null) return t.gameObject;
			}
			return null;
		}

		public static void Reset()
		{
			// A new game: the old game quits (its scripts get OnDisable and OnDestroy, as on quitting,
			// and so leave the plug-ins' events), and the old scripts count as destroyed, so cached
			// singletons look them up anew.
			foreach(GameObject root in roots.ToArray()) Guard(root.DestroyTree);
			foreach(MonoBehaviour mb in behaviours) mb.destroyed = true;
			roots.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			sceneQueue.Clear();
			posted = new ConcurrentQueue<Action>();
			built = null;
			Time.Reset();
			Application.loadedLevelName = "";
			Application.lastOpenedURL = null;
		}

		public static void Run(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds - FrameTime / 2f;
			while(Time.realtimeSinceStartup < end) Step();
		}

		public static void Step()
		{
			if(RealTime)
			{
				// A frame after an idle spell runs at once.
				double now = clock.Elapsed.TotalSeconds;
				if(nextFrameAt > now) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(nextFrameAt - now));
				else nextFrameAt = now;
				nextFrameAt += FrameTime;
			}
			Time.Advance();
			Action action;
			while(posted.TryDequeue(out action)) Guard(action);
			foreach(MonoBehaviour mb in behaviours.ToArray())
			{
				if(Live(mb) && mb.enabledState && !mb.started)
				{
					mb.started = true;
					Call(mb, "Start", null, false);
				}
			}
			Each("Update");
			Resume(false);
			foreach(Invocation inv in invokes.ToArray())
			{
				if(inv.at > Time.time) continue;
				int index = invokes.IndexOf(inv);
				if(index < 0) continue;
				if(inv.repeat > 0f && Object.Alive(inv.owner)) invokes[index] = new Invocation { owner = inv.owner, methodName = inv.methodName, at = inv.at + inv.repeat, repeat = inv.repeat };
				else invokes.RemoveAt(index);
				if(!Object.Alive(inv.owner)) continue;
				if(!Call(inv.owner, inv.methodName, null, false)) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.methodName + " couldn't be called.");
			}
			Each("LateUpdate");
			Resume(true);
			foreach(KeyValuePair<Object, float> pair in destroyQueue.ToArray())
			{
				if(pair.Value > Time.time) continue;
				destroyQueue.Remove(pair);
				Object.DestroyImmediate(pair.Key);
			}
			while(sceneQueue.Count > 0)
			{
				KeyValuePair<string, bool> scene = sceneQueue[0];
				sceneQueue.RemoveAt(0);
				LoadNow(scene.Key, scene.Value);
			}
			behaviours.RemoveAll(mb => mb.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		private static void Each(string message)
		{
			foreach(MonoBehaviour mb in behaviours.ToArray())
			{
				if(Live(mb) && mb.enabledState && mb.started) Call(mb, message, null, false);
			}
		}

		private static void Resume(bool endOfFrame)
		{
			foreach(Coroutine c in coroutines.ToArray())
			{
				if(c.done) continue;
				if(!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy) c.done = true;
				else if(c.Ready(endOfFrame)) c.Advance();
			}
		}

		private static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.gameObject.InScene; }

		private static void Guard(Action action)
		{
			try { action(); }
			catch(Exception e) { Debug.LogException(e); }
		}

		internal static void QueueScene(string name, bool additive) { sceneQueue.Add(new KeyValuePair<string, bool>(name, additive)); }

		private static void LoadNow(string name, bool additive)
		{
			Action build;
			if(!scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added (Engine.AddScene).");
				return;
			}
			if(!additive)
			{
				foreach(GameObject root in Roots) if(!root.keepOnLoad) root.DestroyTree();
			}
			Application.loadedLevelName = name;
			var list = built = new List<Component>();
			try
			{
				Guard(build);
				foreach(Component c in list.ToArray()) Fill(c, 0);
			}
			finally { built = null; }
			foreach(Component c in list)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if(mb != null && !mb.destroyed && mb.gameObject.InScene && mb.gameObject.activeInHierarchy) WakeOne(mb);
			}
		}

		// As a saved scene would, gives each null public field of an engine or stand-in type a blank
		// child object named after the field.
		private static void Fill(Component c, int depth)
		{
			if(c.destroyed || c is Transform) return;
			foreach(FieldInfo f in Object.SavedFields(c.GetType(), false))
			{
				Type t = f.FieldType;
				if(f.GetValue(c) != null || f.IsDefined(typeof(HideInInspector), false)) continue;
				if(t != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(t) && IsStandIn(t) && !t.IsAbstract)) continue;
				GameObject go = new GameObject(f.Name);
				go.transform.SetParentLocal(c.transform);
				Component added = t == typeof(GameObject) ? null : go.AddComponent(t);
				f.SetValue(c, added != null ? (object)added : go);
				if(added != null && depth < 2) Fill(added, depth + 1);
			}
		}

		internal static bool IsStandIn(Type t)
		{
			return t.Namespace == "UnityEngine" || t.IsDefined(typeof(StandInAttribute), true);
		}

		internal static Type TypeByName(string name)
		{
			Type found;
			if(types.TryGetValue(name, out found)) return found;
			foreach(Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] all;
				try { all = a.GetTypes(); }
				catch(ReflectionTypeLoadException e) { all = e.Types; }
				foreach(Type t in all)
				{
					if(t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) found = t;
				}
				if(found != null) break;
			}
			return types[name] = found;
		}

		// A component was added: in a scene build it waits for the build to end, else a script of a
		// live active object gets Awake and OnEnable at once.
		internal static void Added(Component c)
		{
			if(built != null) { built.Add(c); return; }
			MonoBehaviour mb = c as MonoBehaviour;
			if(mb != null && c.gameObject.InScene && c.gameObject.activeInHierarchy) WakeOne(mb);
		}

		// A copy made by Instantiate comes alive.
		internal static void Bring(GameObject copy)
		{
			if(built != null)
			{
				built.AddRange(copy.GetComponentsInChildren(typeof(Component), true));
				return;
			}
			if(copy.activeInHierarchy) Wake(copy);
		}

		// The object became active: Awake (the first time) and OnEnable for its scripts and those of
		// its active children.
		internal static void Wake(GameObject go)
		{
			foreach(Component c in go.GetComponentsInChildren(typeof(MonoBehaviour), false))
			{
				if(!c.destroyed && c.gameObject.activeInHierarchy) WakeOne((MonoBehaviour)c);
			}
		}

		private static void WakeOne(MonoBehaviour mb)
		{
			if(!mb.awoken)
			{
				mb.awoken = true;
				behaviours.Add(mb);
				Call(mb, "Awake", null, false);
			}
			if(mb.enabledField && !mb.enabledState && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.enabledState = true;
				Call(mb, "OnEnable", null, false);
			}
		}

		// The object became inactive: OnDisable for its enabled scripts, their coroutines stop.
		internal static void Sleep(GameObject go)
		{
			foreach(Component c in go.GetComponentsInChildren(typeof(MonoBehaviour), true))
			{
				MonoBehaviour mb = (MonoBehaviour)c;
				StopAll(mb);
				if(mb.enabledState)
				{
					mb.enabledState = false;
					Call(mb, "OnDisable", null, false);
				}
			}
		}

		internal static void StopAll(MonoBehaviour mb)
		{
			foreach(Coroutine c in coroutines) if(ReferenceEquals(c.owner, mb)) c.done = true;
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			c.Advance();
			return c;
		}

		// A method of the script by name (any access, 0 or 1 parameter; with one when a value is given).
		internal static MethodInfo Method(Type type, string name, bool withValue)
		{
			string key = type.FullName + ":" + name + ":" + withValue;
			MethodInfo found;
			if(methods.TryGetValue(key, out found)) return found;
			for(Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int n = m.GetParameters().Length;
					if(m.Name != name || n > 1 || m.IsGenericMethodDefinition) continue;
					if(found == null || (n == 1) == withValue) found = m;
				}
				if(found != null) break;
			}
			return methods[key] = found;
		}

		// Calls a script method by name; a returned IEnumerator runs as a coroutine. False when the
		// script has no such method.
		internal static bool Call(MonoBehaviour mb, string name, object value, bool message)
		{
			MethodInfo m = Method(mb.GetType(), name, value != null);
			if(m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if(ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args = new object[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try
			{
				IEnumerator routine = m.Invoke(mb, args) as IEnumerator;
				if(routine != null) StartRoutine(mb, routine, name);
			}
			catch(TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch(ArgumentException e) { Debug.LogError(name + " of " + mb.GetType().Name + ": " + e.Message); }
			return true;
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;

		internal static void Advance()
		{
			frameCount++;
			deltaTime = Engine.FrameTime * timeScale;
			time += deltaTime;
			realtimeSinceStartup += Engine.FrameTime;
		}

		internal static void Reset()
		{
			time = deltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public static class Application
	{
		public static string loadedLevelName = "";
		// Stand-in only: the last URL given to OpenURL.
		public static string lastOpenedURL;

		public static void LoadLevel(string name) { Engine.QueueScene(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.QueueScene(name, true); }

		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
			Debug.Log("OpenURL " + url);
		}

		public static string persistentDataPath
		{
			get
			{
				string path = Path.GetFullPath(StandInSettings.Get("dataPath", ".gamedata"));
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}
}
