// Stand-in for the iTween tweening library: MoveTo, ScaleTo, PunchScale and ShakeScale with a
// Hashtable of arguments. An iTween component on the target changes its transform over "time"
// (or at "speed"), after "delay", then sends "oncomplete" to "oncompletetarget" (default the
// target) with "oncompleteparams". Every ease is run as linear.
using System;
using System.Collections;
using UnityEngine;

[StandIn]
public class iTween : MonoBehaviour
{
	public enum EaseType { linear, spring, easeInCubic, easeInOutCubic, easeInBack, easeOutBack, easeInOutCirc, easeOutElastic }

	public string type;
	private Hashtable args;
	private float time, delay, elapsed;
	private bool running, done;
	private Vector3 from, to;

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, "punchscale"); }
	public static void ShakeScale(GameObject target, Hashtable args) { Launch(target, args, "shakescale"); }

	// A new tween replaces one of the same kind already running on the target.
	private static void Launch(GameObject target, Hashtable args, string type)
	{
		foreach(iTween old in target.GetComponents<iTween>())
		{
			if(old.type == type) Destroy(old);
		}
		iTween tw = target.AddComponent<iTween>();
		tw.type = type;
		tw.args = args;
		tw.delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		tw.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
	}

	private bool IsLocal { get { return args.ContainsKey("islocal") && (bool)args["islocal"]; } }

	private Vector3 Position
	{
		get { return IsLocal ? transform.localPosition : transform.position; }
		set { if(IsLocal) transform.localPosition = value; else transform.position = value; }
	}

	void Update()
	{
		if(done || args == null) return;
		elapsed += Time.deltaTime;
		if(!running)
		{
			if(elapsed < delay) return;
			elapsed -= delay;
			running = true;
			Begin();
			Callback("onstart");
		}
		float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(t);
		if(t >= 1f)
		{
			done = true;
			Destroy(this);
			Callback("oncomplete");
		}
	}

	private void Begin()
	{
		if(type == "move")
		{
			from = Position;
			to = (Vector3)args["position"];
			if(args.ContainsKey("speed")) time = (to - from).magnitude / Convert.ToSingle(args["speed"]);
		}
		else
		{
			from = transform.localScale;
			to = type == "scale" ? (Vector3)args["scale"] : (Vector3)args["amount"];
		}
	}

	private void Apply(float t)
	{
		switch(type)
		{
			case "move": Position = from + (to - from) * t; break;
			case "scale": transform.localScale = from + (to - from) * t; break;
			// Swings out by "amount" and settles back at the starting scale.
			case "punchscale": transform.localScale = from + to * ((float)Math.Sin(t * Math.PI * 3.0) * (1f - t)); break;
			case "shakescale": transform.localScale = t >= 1f ? from : from + to * (UnityEngine.Random.Range(-1f, 1f) * (1f - t)); break;
		}
	}

	private void Callback(string name)
	{
		if(!args.ContainsKey(name)) return;
		GameObject target = args.ContainsKey(name + "target") ? (GameObject)args[name + "target"] : gameObject;
		object param = args.ContainsKey(name + "params") ? args[name + "params"] : null;
		if(target != null) target.SendMessage((string)args[name], param, SendMessageOptions.DontRequireReceiver);
	}
}
