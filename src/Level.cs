/*
 * Data for one level: settings, the user's progress and friends on it. It also has two helpers
 * that turn serialized settings into int arrays.
 */
using UnityEngine;
using System.Collections.Generic;
using Amf;

public class Level : MyNullable
{
	public int id;
	public int locationId;
	public string name;
	public string description;
	public bool isOpen;

	public int	userStars;
	public int	userTopScore;
	public int	userCurrentScore;
	public int	gemsNo;
	public int	moves;
	public int 	maxScore;
	public int	[]stars;
	public string key;
	
	public string layout;
	public string layout2;
	public string layoutTutor;
	
	public Friend levelKing;
	public List<Friend> friendsOnLevel;
	
	/// <summary>
	/// Copies the dense part of an AMF3 array into a fixed three-slot array. Fewer than three items
	/// leave trailing zeros, and more than three throw an index error.
	/// </summary>
	public int[] ParseStarsSettings(Amf3Array stars)
	{
		int [] starsArray = new int [3];
		int i = 0;
		foreach (int item in stars.DenseArray)
		{
			starsArray[i] = item;
			i += 1;
		}
		
		return starsArray;
	}
	
	/// <summary>
	/// Reads each character as one decimal digit, so "120" gives {1,2,0,0,0,0,0,0,0}. A non-digit
	/// character throws, and so do more than nine characters.
	/// </summary>
	public int[] ParsePoacherSettings(string settings)
	{
		int[] pos = new int[9];
		for(int i = 0; i < settings.Length; i++)
		{
			pos[i] = int.Parse(settings[i].ToString());	
		}
		
		return pos;
	}
}
