/*
 * Plain data record for a map location: its ID, text, z value, cash and coin prizes, and open
 * flag.
 */
using UnityEngine;

public class Location  : MyNullable
{
	public int id;
	public string name;
	public string description;
	public int zvalue;
	
	public int cashPrize;
	public int coinPrize;
	public bool isOpen;
}
