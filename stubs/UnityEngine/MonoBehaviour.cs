// Stand-in for Unity's MonoBehaviour and coroutines (Coroutine, WaitForSeconds,
// WaitForEndOfFrame): StartCoroutine/StopCoroutine and Invoke, run by the Engine frame loop.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enabledState;

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.Method(GetType(), methodName, value != null);
			IEnumerator routine = null;
			try
			{
				if(m != null) routine = m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value }) as IEnumerator;
			}
			catch(System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
			if(routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine(routine, methodName);
		}

		private Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if(!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartRoutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach(Coroutine c in Engine.coroutines) if(ReferenceEquals(c.owner, this) && c.methodName == methodName) c.done = true;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach(Coroutine c in Engine.coroutines) if(ReferenceEquals(c.owner, this) && c.routine == routine) c.done = true;
		}

		public void StopCoroutine(Coroutine routine) { if(routine != null) routine.done = true; }

		public void StopAllCoroutines() { Engine.StopAll(this); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.Invocation { owner = this, methodName = methodName, at = Time.time + time, repeat = repeatRate });
		}

		public void CancelInvoke() { Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this)); }

		public void CancelInvoke(string methodName)
		{
			Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.methodName == methodName);
		}

		public bool IsInvoking() { return Engine.invokes.Exists(i => ReferenceEquals(i.owner, this)); }

		public bool IsInvoking(string methodName)
		{
			return Engine.invokes.Exists(i => ReferenceEquals(i.owner, this) && i.methodName == methodName);
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal string methodName;
		internal bool done;
		internal object wait;
		internal int waitFrame;
		internal float waitUntil;
		internal Coroutine parent;

		// Runs the routine up to its next yield and notes what it waits for.
		internal void Advance()
		{
			if(done) return;
			bool more;
			try { more = routine.MoveNext(); }
			catch(Exception e) { Debug.LogException(e); more = false; }
			if(done) return;
			if(!more)
			{
				done = true;
				Coroutine p = parent;
				if(p != null && !p.done && p.wait == this) p.Advance();
				return;
			}
			wait = routine.Current;
			waitFrame = Time.frameCount;
			if(wait is WaitForSeconds) waitUntil = Time.time + ((WaitForSeconds)wait).seconds;
			Coroutine child = wait as Coroutine;
			if(wait is IEnumerator) child = Engine.StartRoutine(owner, (IEnumerator)wait, null);
			if(child != null)
			{
				wait = child;
				if(child.done) wait = null;
				else if(child.parent == null) child.parent = this;
			}
		}

		internal bool Ready(bool endOfFrame)
		{
			if(wait is WaitForEndOfFrame) return endOfFrame;
			if(endOfFrame || Time.frameCount <= waitFrame) return false;
			if(wait is WaitForSeconds) return Time.time >= waitUntil;
			if(wait is Coroutine) return ((Coroutine)wait).done;
			if(wait is WWW)
			{
				if(!Engine.RealTime) ((WWW)wait).WaitDone();
				return ((WWW)wait).isDone;
			}
			return true;
		}
	}
}
