// Stand-in for NGUI's Localization and UILocalize: a language setting that tells every live
// UILocalize to refresh its label, and a lookup that gives the key back where no text is loaded.
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
	// Text of the current language by key; empty until something loads one.
	public static Dictionary<string, string> dictionary = new Dictionary<string, string>();
	private static string mLanguage;

	public static string language
	{
		get { return mLanguage; }
		set
		{
			if(mLanguage == value) return;
			mLanguage = value;
			foreach(GameObject root in new List<GameObject>(Engine.Roots))
			{
				if(root != null) root.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public static string Get(string key)
	{
		string text;
		if(key != null && dictionary.TryGetValue(key, out text)) return text;
		return key;
	}
}

[StandIn]
public class UILocalize : MonoBehaviour
{
	public string key;
	// Shown as it is when no key is set.
	public string value;
	// Fill the {0}, {1}... places of the text.
	public string[] values;
	// Appended: the text of postFixKey, then postFixValue as it is.
	public string postFixKey;
	public string postFixValue;

	void Start()
	{
		Localize();
	}

	void OnLocalize()
	{
		Localize();
	}

	public void Localize()
	{
		if(string.IsNullOrEmpty(key) && string.IsNullOrEmpty(value)) return;
		UILabel label = GetComponent<UILabel>();
		if(label == null) return;
		string text = string.IsNullOrEmpty(key) ? value : Localization.Get(key);
		if(values != null && values.Length > 0)
		{
			try { text = string.Format(text, values); }
			catch(System.FormatException) { }
		}
		if(!string.IsNullOrEmpty(postFixKey)) text += Localization.Get(postFixKey);
		if(!string.IsNullOrEmpty(postFixValue)) text += postFixValue;
		label.text = text;
	}
}
