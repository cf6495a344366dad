/// <summary>
/// Names three jewel kinds: standart, amulet and colorbox.
/// </summary>
public enum JewelTypes
{
	standart,
	amulet,
	colorbox
}
