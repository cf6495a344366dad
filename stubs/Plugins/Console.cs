// Stand-in for the debug log console component: it is on screen while enabled and the
// "console_enabled" preference is set, and then shows the last lines logged (the example's `show`
// prints them).
// Note for other code: with "using System;" write System.Console, as this global Console exists.
using UnityEngine;

[StandIn]
public class Console : MonoBehaviour
{
	public bool visible;

	// The lines on screen.
	public string[] Lines
	{
		get
		{
			if(!visible) return new string[0];
			lock(Debug.lastLines) return Debug.lastLines.ToArray();
		}
	}

	void OnEnable() { UpdateView(); }

	void OnDisable() { UpdateView(); }

	public void UpdateView()
	{
		visible = enabled && PlayerPrefs.GetInt("console_enabled") == 1;
	}
}
