// Stand-in for Unity's UnityEngine.Object (name, Destroy, Instantiate, null-equality of destroyed
// objects) and the attributes and enums the scripts name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

#pragma warning disable 660, 661, SYSLIB0050
namespace UnityEngine
{
	public class Object
	{
		private static int nextId;
		private string mName = "";
		private int id = ++nextId;
		internal bool destroyed;

		public string name
		{
			get { Component c = this as Component; return c != null ? (c.gameObject != null ? c.gameObject.name : "") : mName; }
			set { Component c = this as Component; if(c != null) c.gameObject.name = value; else mName = value; }
		}

		public int GetInstanceID() { return id; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static implicit operator bool(Object o) { return Alive(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !Alive(a), bNull = !Alive(b);
			if(aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if(Alive(obj)) Engine.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if(!Alive(obj)) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if(go != null) go.DestroyTree();
			else if(c != null) c.DestroyComponent();
			else obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Component c = target as Component;
			GameObject go = c != null ? c.gameObject : target as GameObject;
			if(go != null) go.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType(typeof(T)) as T; }

		public static Object FindObjectOfType(Type type)
		{
			foreach(GameObject root in Engine.Roots)
			{
				Component[] found = root.GetComponentsInChildren(type, false);
				if(found.Length > 0) return found[0];
			}
			return null;
		}

		// The active objects' components of that type.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach(GameObject root in Engine.Roots)
			{
				foreach(Component c in root.GetComponentsInChildren(typeof(T), false)) found.Add(c as T);
			}
			return found.ToArray();
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Instantiate(original);
			Component c = copy as Component;
			GameObject go = c != null ? c.gameObject : copy as GameObject;
			if(go != null)
			{
				go.transform.position = position;
				go.transform.rotation = rotation;
			}
			return copy;
		}

		public static Object Instantiate(Object original)
		{
			if(!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Component comp = original as Component;
			GameObject source = comp != null ? comp.gameObject : original as GameObject;
			if(source == null)
			{
				Object plain = (Object)original.MemberwiseClone();
				plain.id = ++nextId;
				plain.mName = original.mName + "(Clone)";
				return plain;
			}
			var map = new Dictionary<object, object>();
			GameObject copy = source.CloneTree(null, map);
			foreach(KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				Component from = pair.Key as Component;
				if(from != null) CopyFields(from, (Component)pair.Value, map);
			}
			copy.name = source.name + "(Clone)";
			Transform st = source.transform, ct = copy.transform;
			ct.localPosition = st.position;
			ct.localRotation = st.rotation;
			ct.localScale = st.localScale;
			Engine.Bring(copy);
			return comp != null ? (Object)map[comp] : copy;
		}

		// Fields a saved object keeps: public and [SerializeField] ones of the project's scripts,
		// every field of a stand-in (its private fields stand for the engine's own state).
		internal static IEnumerable<FieldInfo> SavedFields(Type type, bool standInPrivate)
		{
			for(Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				bool everything = standInPrivate && Engine.IsStandIn(t);
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if(everything || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
				}
			}
		}

		private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			Behaviour b = from as Behaviour;
			if(b != null) ((Behaviour)to).enabledField = b.enabledField;
			if(from is Transform) return;
			foreach(FieldInfo f in SavedFields(from.GetType(), true))
			{
				bool keep;
				object v = CopyValue(f.GetValue(from), map, out keep);
				if(!keep) f.SetValue(to, v);
			}
		}

		// A copy of a field value with references into the copied tree pointing at the copies;
		// keep is set for values a saved object does not hold (the new object keeps its own).
		private static object CopyValue(object v, Dictionary<object, object> map, out bool keep)
		{
			keep = false;
			if(v == null || v is string || v.GetType().IsValueType) return v;
			object mapped;
			if(map.TryGetValue(v, out mapped)) return mapped;
			if(v is Object) return v;
			Type t = v.GetType();
			bool k;
			if(v is Array)
			{
				Array a = (Array)v, r = Array.CreateInstance(t.GetElementType(), a.Length);
				for(int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, out k), i);
				return r;
			}
			if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach(object e in (IList)v) l.Add(CopyValue(e, map, out k));
				return l;
			}
			if(v is Delegate || v is IDictionary || t.Assembly == typeof(object).Assembly || !t.IsSerializable)
			{
				keep = true;
				return null;
			}
			object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			map[v] = copy;
			for(Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
			{
				foreach(FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object fv = CopyValue(f.GetValue(v), map, out k);
					if(!k) f.SetValue(copy, fv);
				}
			}
			return copy;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	// Stand-in only: marks a class that stands in for outside code (its null fields are filled by a
	// scene builder, and a copy keeps all its fields).
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class StandInAttribute : Attribute { }
}
