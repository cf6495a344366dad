// Stand-in for the debug log console component: it shows nothing, but keeps whether it would be
// on screen (enabled and the "console_enabled" preference set).
// Note for other code: with "using System;" write System.Console, as this global Console exists.
using UnityEngine;

[StandIn]
public class Console : MonoBehaviour
{
	public bool visible;

	void OnEnable() { UpdateView(); }

	void OnDisable() { UpdateView(); }

	public void UpdateView()
	{
		visible = enabled && PlayerPrefs.GetInt("console_enabled") == 1;
	}
}
