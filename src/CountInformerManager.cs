using UnityEngine;

/// <summary>
/// Small badge on an in-game booster icon showing how many the player owns. Setting Count shows
/// the badge with the new number; the icon hides it again after use.
/// </summary>
public class CountInformerManager : MonoBehaviour {
	public UILabel label;
	
	private int _count;
	
	public int Count {
		get {
			return _count;
		}
		set {
			_count = value;
			label.text = value.ToString();
			NGUITools.SetActive(gameObject, true);
		}
	}
}
