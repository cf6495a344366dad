/// <summary>
/// Holds a score and a star count, both starting at zero.
/// </summary>
public class HighScore
{
	public int score = 0;
	public int stars = 0;

	public HighScore () { }
}
