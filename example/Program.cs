// The example program: does Unity's part. `server` runs the game server stand-in; otherwise it
// builds the scenes, starts "StartScene", runs frames and takes typed commands (see Help).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		private const string Help = "commands: click <path> | drag <path> <dx> <dy> | hold <path> <seconds> | wait <seconds> | show | quit";

		public static int Main(string[] args)
		{
			if(args.Length > 0 && args[0] == "server")
			{
				RunServer();
				return 0;
			}
			Scenes.Register();
			Application.LoadLevel("StartScene");
			Frames(1.5f);
			System.Console.WriteLine(Help);
			string line;
			while(true)
			{
				System.Console.Write("> ");
				line = System.Console.ReadLine();
				if(line == null) break;
				if(line.Trim() == "quit") break;
				Execute(line);
			}
			return 0;
		}

		/// <summary>Runs one typed line as a person types it, with the frames that follow.</summary>
		public static void Execute(string line)
		{
			string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if(words.Length == 0) return;
			try
			{
				if(Command(words)) Frames(1.5f);
			}
			catch(Exception e)
			{
				System.Console.WriteLine("! " + OneLine(e));
			}
		}

		private static void RunServer()
		{
			int port = StandInSettings.GetInt("serverPort", 8765);
			GameServer server = new GameServer();
			server.Start(port);
			System.Console.WriteLine("game server stand-in on 127.0.0.1:" + port + " (Ctrl-C or kill to stop)");
			ManualResetEvent done = new ManualResetEvent(false);
			System.Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			done.WaitOne();
			server.Stop();
		}

		/// <summary>Runs one typed command; true when frames should follow it.</summary>
		private static bool Command(string[] w)
		{
			switch(w[0])
			{
				case "click":
					if(w.Length < 2) break;
					GameObject go = Touched(Rest(w, 1, w.Length));
					if(go == null) return false;
					// As NGUI's UICamera does for a tap: press, release, click.
					go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
					go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
					go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
					return true;
				case "drag":
					float dx, dy;
					if(w.Length < 4 || !float.TryParse(w[w.Length - 2], out dx) || !float.TryParse(w[w.Length - 1], out dy)) break;
					GameObject target = Touched(Rest(w, 1, w.Length - 2));
					if(target == null) return false;
					Drag(target, new Vector2(dx, dy));
					return true;
				case "hold":
					float held;
					if(w.Length < 3 || !float.TryParse(w[w.Length - 1], out held)) break;
					GameObject pressed = Touched(Rest(w, 1, w.Length - 1));
					if(pressed == null) return false;
					// A long press: the release after it is still a click, as NGUI sends it.
					pressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
					Frames(held);
					if(pressed == null) return true;
					pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
					pressed.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
					return true;
				case "wait":
					float seconds;
					if(w.Length < 2 || !float.TryParse(w[1], out seconds)) break;
					Frames(seconds);
					return false;
				case "show":
					Show();
					return false;
			}
			System.Console.WriteLine("? " + Help);
			return false;
		}

		private static string Rest(string[] w, int from, int to)
		{
			return string.Join(" ", w, from, to - from);
		}

		/// <summary>OnPress(true), the move in five OnDrag steps a frame apart, OnPress(false).</summary>
		private static void Drag(GameObject go, Vector2 delta)
		{
			const int steps = 5;
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			for(int i = 0; i < steps; i++)
			{
				Frame();
				if(go == null) return;
				go.SendMessage("OnDrag", delta * (1f / steps), SendMessageOptions.DontRequireReceiver);
			}
			Frame();
			if(go != null) go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Runs frames for that much game time; a game exception is one line.</summary>
		public static void Frames(float seconds)
		{
			int count = Mathf.Max(1, Mathf.RoundToInt(seconds * 30f));
			for(int i = 0; i < count; i++) Frame();
		}

		private static void Frame()
		{
			try
			{
				Engine.Step();
			}
			catch(Exception e)
			{
				System.Console.WriteLine("! " + OneLine(e));
			}
		}

		private static string OneLine(Exception e)
		{
			while(e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			string at = "";
			if(e.StackTrace != null)
			{
				string first = e.StackTrace.Split('\n')[0].Trim();
				at = " " + first;
			}
			return e.GetType().Name + ": " + e.Message.Replace('\n', ' ') + at;
		}

		/// <summary>
		/// The object at path if a touch reaches it; else null, and why.
		/// </summary>
		private static GameObject Touched(string path)
		{
			GameObject go = Resolve(path);
			if(go != null && !Touchable(go))
			{
				System.Console.WriteLine(path + " takes no touch (its collider is off, or an open dialog covers it)");
				return null;
			}
			return go;
		}

		/// <summary>
		/// As NGUI's UICamera finds what a touch hits: not an object whose collider is off, and while
		/// a dialog is open, only the top dialog and the overlays of the dialogs panel (tutorials),
		/// as the dialogs' backdrop covers the rest.
		/// </summary>
		private static bool Touchable(GameObject go)
		{
			Collider collider = go.GetComponent<Collider>();
			if(collider != null && !collider.enabled) return false;
			if(GameObject.Find("DialogsController") == null || DialogsController.Instance.OpenedDialogs == 0) return true;
			List<string> open = DialogsController.Instance.openedDialogs;
			Transform panel = DialogsController.Instance.dialogs.transform;
			for(Transform t = go.transform; t != null; t = t.parent)
			{
				if(t.parent == panel) return !open.Contains(t.name) || t.name == open[open.Count - 1];
			}
			return false;
		}

		/// <summary>
		/// The object at a path ("MapScene/Map/Levels/Area1/Levelicon(Clone)", a segment may end in
		/// #n for the n-th of same-named siblings) or with that unique name or path ending.
		/// </summary>
		public static GameObject Resolve(string path)
		{
			GameObject go = path.Contains("#") ? null : Engine.Find(path);
			if(go != null) return go;
			List<GameObject> found = new List<GameObject>();
			foreach(GameObject root in Engine.Roots) Collect(root, Name(root, null), path, found);
			if(found.Count == 1) return found[0];
			if(found.Count == 0) System.Console.WriteLine("no object " + path);
			else System.Console.WriteLine("ambiguous " + path + ": " + Name(found[0], null) + " ... " + found.Count + " objects (use a longer path or #n)");
			return null;
		}

		private static void Collect(GameObject go, string p, string path, List<GameObject> found)
		{
			if(p == path || p.EndsWith("/" + path) || (path.IndexOf('/') < 0 && path.IndexOf('#') < 0 && go.name == path)) found.Add(go);
			Transform t = go.transform;
			for(int i = 0; i < t.childCount; i++)
			{
				GameObject c = t.GetChild(i).gameObject;
				Collect(c, p + "/" + Name(c, t), path, found);
			}
		}

		/// <summary>The object's name, with #n when an earlier sibling has the same name.</summary>
		private static string Name(GameObject go, Transform parent)
		{
			if(parent == null) return go.name;
			int n = 0, index = 0;
			for(int i = 0; i < parent.childCount; i++)
			{
				GameObject c = parent.GetChild(i).gameObject;
				if(c.name != go.name) continue;
				n++;
				if(c == go) index = n;
			}
			return n > 1 ? go.name + "#" + index : go.name;
		}

		/// <summary>
		/// The open dialogs, the debug console's lines while it is on screen, then each active
		/// object's visible label text, sprite, jewel place and click.
		/// </summary>
		private static void Show()
		{
			List<string> roots = new List<string>();
			foreach(GameObject root in Engine.Roots) if(!roots.Contains(root.name)) roots.Add(root.name);
			System.Console.WriteLine("scene: " + Application.loadedLevelName + " (" + string.Join(", ", roots) + ")");
			try
			{
				System.Console.WriteLine("dialogs: " + string.Join(", ", DialogsController.Instance.openedDialogs));
			}
			catch(Exception)
			{
				System.Console.WriteLine("dialogs: (no DialogsController)");
			}
			Console console = UnityEngine.Object.FindObjectOfType<Console>();
			if(console != null && console.visible) foreach(string line in console.Lines) System.Console.WriteLine("console: " + line);
			foreach(GameObject root in Engine.Roots) ShowObject(root, root.name);
		}

		private static void ShowObject(GameObject go, string path)
		{
			if(!go.activeSelf) return;
			StringBuilder sb = new StringBuilder();
			UILabel label = go.GetComponent<UILabel>();
			if(label != null && label.enabled && !string.IsNullOrEmpty(label.text)) sb.Append(" \"" + label.text.Replace("\n", "\\n") + "\"");
			UISprite sprite = go.GetComponent<UISprite>();
			if(sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName)) sb.Append(" [" + sprite.spriteName + "]");
			JewelManager jewel = go.GetComponent<JewelManager>();
			Field field = jewel == null ? null : JewelsController.Instance.levelMap.GetFieldByJewelId(jewel.jewelId);
			if(field != null) sb.Append(" at column " + field.x + ", row " + field.y);
			if(Clickable(go) && Touchable(go)) sb.Append(" (click)");
			if(sb.Length > 0) System.Console.WriteLine(path + ":" + sb);
			Transform t = go.transform;
			for(int i = 0; i < t.childCount; i++)
			{
				GameObject c = t.GetChild(i).gameObject;
				ShowObject(c, path + "/" + Name(c, t));
			}
		}

		private static bool Clickable(GameObject go)
		{
			foreach(MonoBehaviour b in go.GetComponents<MonoBehaviour>())
			{
				if(b == null || !b.enabled) continue;
				if(b.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null) return true;
			}
			return false;
		}
	}
}
