// Stand-in for the retinaPro atlas switcher: names the device whose atlases and downloaded
// pictures the game uses, from the setting deviceName (default android1200).
using UnityEngine;

[StandIn]
public class retinaProAtlasController : MonoBehaviour
{
	// The device as detected, and the one whose atlases are loaded (the same here).
	public static string realDeviceName = StandInSettings.Get("deviceName", "android1200");
	public static string currentDeviceName = realDeviceName;
}
