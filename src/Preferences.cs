/// <summary>
/// Holds the score of the level being played.
/// </summary>
public class Preferences
{
	public static Preferences Instance = new Preferences();
	public int Score;
}
