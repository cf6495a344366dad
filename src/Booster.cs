/// <summary>
/// One booster as the server sends it. GameController.boosters keys it by its Boosters enum name;
/// userCount is how many the player owns, level the first level that may use it.
/// </summary>
public class Booster
{
	public string	name;
	public string	boosterName;
	public int		coinsPrice;
	public int		cashPrice;
	public int		userCount;
	public int		level;
	public bool		canBeGift;
}
