/// <summary>
/// Score and stars earned on one level.
/// </summary>
public class LevelPlayRecord
{
	public int level;
	public int score;
	public int star;
}
