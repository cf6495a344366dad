/*
 * Describes a purchasable extra; IdForStore appends name then id to a fixed prefix, e.g. coins and
 * 3 give coins3.
 */
using UnityEngine;

public class Extra
{
	public string title;
	public string description;
	
	public string name;
	public int id;
	public int value;
	public float price;

	public GoogleSkuInfo storeProduct;
	
	public string IdForStore
	{
		get
		{
			return "com.norsalin.crystalisland." + name + id.ToString();
		}
	}
}
