/*
 * Small helpers shared by the dialogs and controllers: shortening names, formatting points and
 * finding the Controllers object that holds the game's controllers.
 */
using UnityEngine;

public static class Common
{
	/// <summary>
	/// Cuts the text to maxLength characters and appends the ending when it was cut; null stays
	/// empty. For example ("Alexander", 4) gives "Alex...".
	/// </summary>
	public static string StringMaxLength(string text, int maxLength, string ending = "...")
	{
		if(string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		
		if(text.Length <= maxLength)
		{
			return text;
		}
		
		return text.Substring(0, maxLength) + ending;
	}
	
	/// <summary>
	/// Groups the digits by thousands with spaces, 1234567 gives "1 234 567"; the short form
	/// writes thousands as K, 12500 gives "12K".
	/// </summary>
	public static string PointsToFormatString(int points, bool shortForm)
	{
		if(shortForm && points >= 1000)
		{
			return (points / 1000).ToString() + "K";
		}
		
		return points.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture).Replace(",", " ");
	}
	
	/// <summary>
	/// The transform of the Controllers object, or null when the scene has none.
	/// </summary>
	public static Transform GetControllerHolder()
	{
		GameObject holder = GameObject.Find("Controllers");
		return holder != null ? holder.transform : null;
	}
}
