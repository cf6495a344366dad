/*
 * Runs plain GET downloads for objects that cannot run coroutines themselves (friends' avatars,
 * story pictures). Made on first use on its own object under the Controllers holder.
 */
using UnityEngine;
using System.Collections;

public class WWWSingleton : MonoBehaviour
{
	private static WWWSingleton _instance;
	public static WWWSingleton Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject holder = new GameObject("WWWSingleton");
				DontDestroyOnLoad(holder);
				_instance = holder.AddComponent<WWWSingleton>();
				holder.transform.parent = Common.GetControllerHolder();
			}
			return _instance;
		}
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Downloads url and hands the picture to callback; null when the download fails.
	/// </summary>
	public void RunRequestGetTexture(string url, EventHandlerWWWTexture callback)
	{
		StartCoroutine(GetTexture(url, callback));
	}

	private IEnumerator GetTexture(string url, EventHandlerWWWTexture callback)
	{
		WWW request = new WWW(url);
		yield return request;

		Texture2D texture = null;
		if (request.error == null)
		{
			texture = new Texture2D(2, 2);
			texture.LoadImage(request.bytes);
		}
		else
		{
			Debug.LogWarning("[WWWSingleton] [GetTexture] " + url + " error: " + request.error);
		}
		callback(texture);
	}
}
