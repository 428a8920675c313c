using UnityEngine;

/// <summary>
/// Holds the game's state across scene loads: the level being played, the chosen mode, the timer and
/// end-of-level flags, and the score that wins a level.
/// </summary>
public class GameManager
{
	public static GameManager Instance = new GameManager();
	public int currentCamera;
	public bool countingStatus;
	public bool pauseStatus;
	public bool gameoverStatus;
	public bool startTimer;
	public int numBoxes;
	public bool Death;
	public bool attackState;
	public int levelscoreThreshold = 100;
	public int currentLevel = 1;
	public int selectedMode;

	/// <summary>
	/// Eases the object's scale to firstSize times its size over firstFrames frames, then to
	/// secondSize times it over secondFrames, and returns at once.
	/// </summary>
	public void ZoomInOutModifier(GameObject target, float firstSize, int firstFrames, float secondSize, int secondFrames)
	{
		Vector3 size = target.transform.localScale;
		float firstTime = firstFrames * Time.fixedDeltaTime;
		iTween.ScaleTo(target, iTween.Hash("scale", size * firstSize, "time", firstTime, "easeType", iTween.EaseType.linear));
		iTween.ScaleTo(target, iTween.Hash("scale", size * secondSize, "time", secondFrames * Time.fixedDeltaTime, "delay", firstTime, "easeType", iTween.EaseType.linear));
	}
}
