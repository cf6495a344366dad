/// <summary>
/// Picture size choices, ordered Square, Small, Normal and Large.
/// </summary>
public enum PicSize
{
    Square,
    Small,
    Normal,
    Large
}
