/*
 * A plain data record describing one daily bonus, with no behavior.
 */
using UnityEngine;

public class DailyBonus
{
	public bool isBonus;
	public int consecutive;
	public int cs_bonus;
	public int fr_bonus;
}
