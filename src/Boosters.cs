/// <summary>
/// Booster kinds, from added moves and bombs to in-game extra moves.
/// </summary>
public enum Boosters
{
	addmoves,
	colorbox,
	starbomb,
	bomb,
	steal,
	swap,
	breakice,
	unlock,
	extra_moves,
	extra_moves_ingame
}
