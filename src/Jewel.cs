/*
 * Holds one board piece's data: its cell, kind, colour or part number, lock count and special
 * flags, plus the manager that shows it. A standard piece gets a random colour from 1 to the
 * level's gem count, while an amulet takes the next key-part number and raises the level's part
 * total.
 */
using UnityEngine;

[System.Serializable]
public class Jewel : MyNullable
{
	public int fieldId;

	public JewelTypes jewelType;

	public int visualType;

	// locks
	public int locks;

#region Specials
	public bool blocked;

	public bool bomb;

	//frozen
	public bool frozen;

	//fiery & starBomb
	public bool fiery;
#endregion



	public bool isNew;
	public bool isUsed;

	public JewelManager jManager;

	public static Jewel InitStandartJewel(int locks = 0, bool blocked = false, bool shaky = false, bool frozen = false, bool fiery = false)
	{
		Jewel result = new Jewel();

		result.jewelType = JewelTypes.standart;
		result.locks = locks;
        result.blocked = blocked;
        result.bomb = shaky;
        result.frozen = frozen;
        result.fiery = fiery;
		result.visualType = GetColor(GameLevelController.Instance.gems);

		return result;
	}

	public static Jewel InitAmuletJewel()
	{
		Jewel result = new Jewel();
		
		result.jewelType = JewelTypes.amulet;
		GameLevelController.Instance.keyParts ++;
		result.visualType = GameLevelController.Instance.keyParts;
		
		return result;
	}

	public static int GetColor(int maxColors)
	{
		// Integer Random.Range excludes its upper bound, hence the +1: with 5 gems the result is 1
		// to 5.
		return UnityEngine.Random.Range(1, maxColors +1);
	}


	/// <summary>
	/// jManager is copied as a reference, so the clone shares the same manager.
	/// </summary>
	public Jewel Clone()
	{
		return new Jewel ()
		{
			fieldId = fieldId,
			jewelType = jewelType,
			visualType = visualType,
			locks = locks,
			blocked = blocked,
			bomb = bomb,
			frozen = frozen,
			fiery = fiery,
			isNew = isNew,
			isUsed = isUsed,
			jManager = jManager
		};
	}
}
