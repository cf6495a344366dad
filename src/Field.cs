using UnityEngine;



public class Field : MyNullable
{
	public FieldManager fManager;
	
	public bool exists;
	public bool finisher;
	public bool openTop;
	public bool openBottom;
	public bool openLeft;
	public bool openRight;
	public bool blocked;
	
	// Jewel id
	public int id;
	
	// position in map
	public int x;
	public int y;
	
	// Джевел, всегда один, поэтому его просто здесь храним
	// просто используем его id
	private int _jewelId = -1;
	
	public Field ()
	{
	}
	
	/*
	 * -          - = {exists = false }
	 * X = {o, O} - = { exists = true }
	 * K = {k, K} - = { exists = true, JEWEL (key) }
	 * # = {#}    - = { exists = true, blocked = true }
	 */
	public static Field InitField(string symbol)
	{
		Field f = new Field();
		int nextId = JewelsController.Instance.lastIdAdded + 1; 
		
		if (symbol == "-") 
		{
			// Empty Bounds
			f.exists = false;
			return f;
		}
		
		if (symbol == "o" || symbol == "O") 
		{
			// Standart Bound, simple speial jewel
			f.exists = true;
			JewelsController.Instance.lastIdAdded = nextId;
			JewelsController.Instance.levelMap.jewels.Add(nextId, Jewel.InitStandartJewel(0, false, false, false, false));
			f.SetJewelId(nextId);
			return f;
		}
		
		if (symbol == "/") 
		{
			// Standart Bound, broken simple speial jewel
			f.exists = true;
			JewelsController.Instance.lastIdAdded = nextId;
			JewelsController.Instance.levelMap.jewels.Add(nextId, Jewel.InitStandartJewel(1, false, false, false, false));
			f.SetJewelId(nextId);
			return f;
		}
		
		if (symbol == "x" || symbol == "X") 
		{
			// Standart Bound, hitted special jewel
			f.exists = true;
			JewelsController.Instance.lastIdAdded = nextId;
			JewelsController.Instance.levelMap.jewels.Add(nextId, Jewel.InitStandartJewel(2, false, false, false, false));
			f.SetJewelId(nextId);
			return f;
		}
		
		if (symbol == "#") 
		{
			// Blocked bound
			f.exists = true;
			// A blocked cell exists but never holds a jewel (id -1).
			f.blocked = true;
			f.SetJewelId(-1);
			return f;
		}
		
		if (symbol == "*") 
		{
			// finish jewel bound
			f.exists = true;
			JewelsController.Instance.lastIdAdded = nextId;
			JewelsController.Instance.levelMap.jewels.Add(nextId, Jewel.InitStandartJewel(0, false, false, true, false));
			f.SetJewelId(nextId);
			return f;
		}
		
		if (symbol == "k" || symbol == "K") 
		{
			// amulet jewel bound
			f.exists = true;
			JewelsController.Instance.lastIdAdded = nextId;
			JewelsController.Instance.levelMap.jewels.Add(nextId, Jewel.InitAmuletJewel());
			f.SetJewelId(nextId);
			return f;
		}
		
		Debug.LogError("[Field] [InitField] init error. Symbol ["+symbol+"] is not allowed");
		
		return f;
	}
	
	public int JewelId ()
	{
		return _jewelId;
	}
	
	public void SetJewelId (int jewelId)
	{
		_jewelId = jewelId;
	}
	
	/// <summary>
	/// The clone shares the jewel id with the source, so both refer to the same entry in
	/// levelMap.jewels.
	/// </summary>
	public Field Clone()
	{
		Field f = new Field();
		
		f.fManager = this.fManager;
		f.exists = this.exists;
		f.finisher = this.finisher;
		f.openTop = this.openTop;
		f.openBottom = this.openBottom;
		f.openLeft = this.openLeft;
		f.openRight = this.openRight;
		f.blocked = this.blocked;
		f.id = this.id;
		f.x = this.x;
		f.y = this.y;
		f.SetJewelId(this.JewelId());
		
		return f;
	}
	
}
