/*
 * Drives the example's level through whole scenarios and checks what the scene shows afterwards.
 * The constructor runs before each test: it replaces GameManager's instance, empties the ad
 * request log, sets the trackcounter pref to 0 and starts mode 1, level 1, which clears the
 * engine's scene and lays out a fresh one. Each test then advances time with Level.Run or
 * Level.Hold, presses buttons with Send, drags the joystick or messages the animal. It then reads
 * positions, active flags, the time bar's width, prefs and the ad log. The helpers go through
 * GameObject.Find, which sees active objects only, so Active doubles as an is-active check and
 * Position or TimeLeft fail on an inactive object.
 */
using System;
using UnityEngine;
using Xunit;

// The engine stand-in, GameManager and PlayerPrefs are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The jobs of ../shared/jobs.md, through the start's own scene and frames.</summary>
public class LevelTests
{
	public LevelTests()
	{
		GameManager.Instance = new GameManager();
		ConsoliAds.Instance.requests.Clear();
		// Set to 0 rather than left missing, so a win test such as the theory below starts from a
		// known counter.
		PlayerPrefs.SetInt("trackcounter", 0);
		// Starting again also gives a new joystick and animal, so drags and positions from an
		// earlier test do not carry over.
		Level.Start(1, 1);
	}

	static GameObject Find(string name) => GameObject.Find(name);
	static bool Active(string name) => Find(name) != null;
	/// <summary>
	/// Every button goes to the Controller object; arg is parsed by Level.Send, so "1" arrives as
	/// an int and "Pin" as that object.
	/// </summary>
	static void Send(string message, string arg = null) => Level.Send("Controller", message, arg);
	static float TimeLeft => Find("TimeBar").GetComponent<tk2dSlicedSprite>().dimensions.x;
	static Vector3 Position(string name) => Find(name).transform.position;

	/// <summary>
	/// Passes when the straight-line distance is below tolerance; 0.01 by default.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
	{
		Vector3 d = expected - actual;
		Assert.True(MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z) < tolerance, $"expected {expected}, was {actual}");
	}

	/// <summary>
	/// Frozen means time scale 0 with audio paused; not frozen means time scale 1 with audio on.
	/// </summary>
	static void Frozen(bool frozen)
	{
		Assert.Equal(frozen ? 0 : 1, Time.timeScale);
		Assert.Equal(frozen, AudioListener.pause);
	}

	[Fact]
	public void Job1_CountdownShrinksTheTimeBarAndEndsTheGame()
	{
		Near(new Vector3(-8, 0, 6), Position("DialogBox"));
		// After 20 s the bar reads about 100, so it loses one unit a second from its laid-out 120.
		Level.Run(20);
		Assert.InRange(TimeLeft, 99.9f, 100.1f);
		// At 90 s in, the fuel sound is still silent; one more second (91 s) starts it, and 30
		// more (121 s) ends the game.
		Level.Run(70);
		Assert.False(Find("FuelSound").audio.isPlaying);
		Level.Run(1);
		Assert.True(Find("FuelSound").audio.isPlaying);
		Level.Run(30);
		Assert.True(Active("GameOverText"));
		Near(new Vector3(0, 0, 1), Position("DialogBox"));
		Frozen(true);
	}

	[Fact]
	public void Job2_ReachingTheThresholdWinsOnce()
	{
		Preferences.Instance.Score = GameManager.Instance.levelscoreThreshold;
		Level.Run(1);
		// A win moves currentLevel from 1 to 2 and the trackcounter from 0 to 1 within one second.
		Assert.Equal(2, GameManager.Instance.currentLevel);
		Assert.Equal(1, PlayerPrefs.GetInt("trackcounter"));
		Assert.True(Active("WinText") && Active("NextButton") && Find("wingamesound").audio.isPlaying);
		Assert.False(Active("GameOverText") || Active("PauseText") || Active("ResumeBtn"));
		Assert.Equal(new[] { 4 }, ConsoliAds.Instance.requests);
		Near(new Vector3(0, 0, 1), Position("DialogBox"));
		Frozen(true);
	}

	[Theory]
	[InlineData(5, 5, 6, true)]
	[InlineData(3, 5, 5, true)]
	[InlineData(6, 2, 3, false)]
	[InlineData(7, 7, 7, false)]
	public void WinRaisesTheTrackCounterByOneUpToSeven(int level, int counter, int counterAfter, bool nextShown)
	{
		GameManager.Instance.currentLevel = level;
		PlayerPrefs.SetInt("trackcounter", counter);
		Preferences.Instance.Score = GameManager.Instance.levelscoreThreshold;
		// 0.1 s is 5 frames, enough for the win to register.
		Level.Run(0.1f);
		Assert.Equal(counterAfter, PlayerPrefs.GetInt("trackcounter"));
		Assert.Equal(nextShown, Active("NextButton"));
	}

	[Fact]
	public void Job3_DeathEndsTheGameOnce()
	{
		// 91 s in, so the fuel sound is already playing when death comes; the test then checks
		// death stopped it.
		Level.Run(91);
		GameManager.Instance.Death = true;
		Level.Run(1);
		Assert.True(Active("GameOverText") && Find("gameoversound").audio.isPlaying);
		Assert.False(Active("WinText") || Active("PauseText") || Active("ResumeBtn") || Active("NextButton"));
		Assert.False(Active("Joystick") || Active("AttackBtn") || Active("Animal") || Active("Choor"));
		Assert.False(Find("FuelSound").audio.isPlaying || GameManager.Instance.Death);
		Near(new Vector3(0, 0, 1), Position("DialogBox"));
		Frozen(true);
		// Neither another death, the timeout nor a pause press ends or pauses it again.
		GameManager.Instance.Death = true;
		Send("resumeEnvironment");
		Send("pauseButton");
		Level.Run(30);
		// Only the single ad for the game over, index 3, was requested.
		Assert.Equal(new[] { 3 }, ConsoliAds.Instance.requests);
	}

	[Fact]
	public void Job4_PauseHoldsTheLevelAndResumeRestoresIt()
	{
		Send("pauseButton");
		Level.Run(1);
		float held = TimeLeft;
		// A second pause press while paused must leave the time bar and the ad log as they were.
		Send("pauseButton");
		Level.Run(1);
		Assert.Equal(held, TimeLeft);
		Assert.Equal(new[] { 2 }, ConsoliAds.Instance.requests);
		Assert.True(Active("PauseText") && Active("ResumeBtn"));
		Assert.False(Active("WinText") || Active("GameOverText") || Active("NextButton") || Active("Animal"));
		Frozen(true);
		Send("resumeBtn");
		Level.Run(1);
		Frozen(false);
		Assert.True(Active("WinText") && Active("GameOverText") && Active("PauseText") && Active("NextButton") && Active("Animal"));
		Near(new Vector3(-8, 0, 1), Position("DialogBox"));
		GameManager.Instance.attackState = true;
		// Freezes time by hand with attackState set, to check that resumeEnvironment alone
		// restores the time scale and clears the flag.
		Time.timeScale = 0;
		Send("resumeEnvironment");
		Frozen(false);
		Assert.False(GameManager.Instance.attackState);
	}

	[Fact]
	public void Job5_ReplayReloadsTheLevelJustWonAndMainMenuLeaves()
	{
		Preferences.Instance.Score = GameManager.Instance.levelscoreThreshold;
		Level.Run(1);
		Send("replayBtn");
		// 0.1 s after replay the bar must be back near full, between 119.8 and 120.
		Level.Run(0.1f);
		Assert.Equal(1, GameManager.Instance.currentLevel);
		Assert.InRange(TimeLeft, 119.8f, 120);
		Send("mainMenuBtn");
		// One 0.02 s frame suffices because the requested load happens at the end of that frame.
		Level.Run(0.02f);
		Assert.Equal(0, Application.loadedLevel);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void Job6_NextShowsThePreviewFillsTheBarAndLoads()
	{
		// Won with 3 s left: the countdown must not end the game while the next level loads.
		Level.Run(117);
		Preferences.Instance.Score = GameManager.Instance.levelscoreThreshold;
		Level.Run(1);
		Send("NextBtn");
		Assert.False(Active("DialogBox"));
		Assert.True(Active("LoadingBG"));
		Near(new Vector3(0, 0, 1), Position("LevelPre2"));
		// 4.9 s into the loading preview the bar is exactly 220 wide; 0.2 s more completes the
		// load.
		Level.Run(4.9f);
		Assert.Equal(220, Find("LoadingBar").GetComponent<tk2dSlicedSprite>().dimensions.x);
		Level.Run(0.2f);
		Assert.False(Active("LoadingBG"));
		Assert.Equal(2, GameManager.Instance.currentLevel);
		Assert.Equal(new[] { 4 }, ConsoliAds.Instance.requests);
	}

	[Fact]
	public void Job7_RateOpensTheStorePage()
	{
		Send("rateGame");
		Assert.NotNull(Application.openedURL);
		Assert.Equal(ConsoliAds.Instance.RateUsURL(), Application.openedURL);
	}

	[Fact]
	public void Job8_BoxTutorialShowsItsHintsAndRestartsTheCountdown()
	{
		// Restarts in mode 2, the box tutorial, with a fresh layout over the constructor's.
		Level.Start(2, 1);
		Send("hideHelpScreen");
		Level.Run(1.5f);
		Near(new Vector3(-8.7f, 0, 2), Position("HelpScreen"));
		Near(new Vector3(0, 0.93f, 6), Position("HelpDialog1"));
		Level.Run(2);
		Near(new Vector3(0, 2.6f, 6), Position("HelpDialog1"));
		// Each box number is sent as an int; all three boxes go inactive and the box sound plays.
		for (int i = 1; i <= 3; i++) Send("loadBoxes", i.ToString());
		Assert.False(Active("Box1") || Active("Box2") || Active("Box3"));
		Assert.True(Find("BoxSound").audio.isPlaying);
		Level.Run(1);
		Near(new Vector3(0, 0.93f, 6), Position("HelpDialog2"));
		Level.Run(1.5f);
		Near(new Vector3(0, 2.6f, 6), Position("HelpDialog2"));
		// After 1.5 + 2 + 1 + 1.5 = 6 s the bar should read about 119.5, so the countdown
		// restarted partway through.
		Assert.InRange(TimeLeft, 119.4f, 119.6f);
		Send("showNotification", "Pin");
		Level.Run(0.5f);
		Near(new Vector3(0, 0, 6), Position("Pin"));
	}

	[Fact]
	public void HelpScreenInModeOneHidesTheBoxesWithoutHints()
	{
		Send("hideHelpScreen");
		Level.Run(1.5f);
		Assert.False(Active("Boxes"));
		Near(new Vector3(0, 2.6f, 6), Position("HelpDialog1"));
	}

	[Fact]
	public void Job9_LevelMapPinZoomsOutAndBack()
	{
		Send("levelMapIndicator");
		Level.Run(0.8f);
		Near(new Vector3(0.5f, 0.5f, 0.5f), Find("Pin").transform.localScale);
		Level.Run(0.8f);
		Near(new Vector3(1, 1, 1), Find("Pin").transform.localScale);
	}

	static GameObject Animal => Find("Animal");
	static Vector3 CameraAngles => Find("Main Camera").transform.rotation.eulerAngles;

	[Fact]
	public void Job10_KeysAndJoystickWalkTheAnimal()
	{
		// One second up moves the animal about 3 units along z, and the walk clip plays.
		Level.Hold(KeyCode.UpArrow, 1);
		Near(new Vector3(0, 0, 3), Animal.transform.position, 0.1f);
		Assert.True(Animal.animation["Walk"].enabled);
		Assert.Equal("walk", Animal.audio.clip.name);
		Level.Hold(KeyCode.DownArrow, 1);
		Near(Vector3.zero, Animal.transform.position, 0.1f);
		Vector3 before = Animal.transform.position;
		// One 0.02 s frame of a full rightward drag moves it 0.06 in x and 0.024 in z and turns it
		// just under one degree.
		Level.joystick.Drag(1, 0);
		Level.Run(0.02f);
		Level.joystick.Release();
		Near(new Vector3(0.06f, 0, 0.024f), Animal.transform.position - before, 0.001f);
		Assert.InRange(Animal.transform.rotation.eulerAngles.y, 0.8f, 1);
		Assert.Equal(0, Animal.transform.position.y);
	}

	[Theory]
	[InlineData(0, 0.5f, KeyCode.DownArrow)]
	[InlineData(0, -1, KeyCode.UpArrow)]
	[InlineData(1, 1, KeyCode.DownArrow)]
	public void WeakOrBoundaryJoystickFallsThroughToTheKeys(float x, float y, KeyCode key)
	{
		Level.joystick.Drag(x, y);
		Level.Hold(key, 0.5f);
		Level.joystick.Release();
		Assert.Equal(key == KeyCode.UpArrow, Animal.transform.position.z > 1);
		Assert.Equal(key == KeyCode.DownArrow, Animal.transform.position.z < -1);
	}

	[Fact]
	public void Job11_SprintAndFastRun()
	{
		// Read from Level.objects because the hints start inactive, where GameObject.Find cannot
		// see them.
		GameObject[] hints = Level.objects.FindAll(o => o.name.StartsWith("Hint")).ToArray();
		// Messages the animal directly, so Level.Send's active-object check is bypassed.
		Animal.SendMessage("showHelpScreenItems");
		Level.Run(2);
		Animal.SendMessage("BtnAttackDown");
		Near(new Vector3(7.1f, 0, 0), CameraAngles);
		Assert.False(hints[0].activeSelf);
		Assert.True(hints[1].activeSelf);
		Level.Run(1);
		Assert.True(Animal.animation["Run"].enabled);
		Assert.Equal("run", Animal.audio.clip.name);
		Assert.InRange(Animal.transform.position.z, 15, 16);
		Assert.False(hints[1].activeSelf);
		Level.Run(1);
		Assert.True(hints[2].activeSelf);
		Animal.SendMessage("BtnAttackUp");
		Animal.SendMessage("RunFastDown");
		Animal.SendMessage("RunFastAttack");
		// The jump to about z = 32 happens within these calls, with no frames run between them.
		Assert.InRange(Animal.transform.position.z, 31.6f, 32.4f);
		Animal.SendMessage("RunFastUp");
		Assert.True(Animal.animation["Idle"].enabled);
	}

	[Fact]
	public void AttackStateAndFastRunBlockTheAnimal()
	{
		GameManager.Instance.attackState = true;
		Level.Hold(KeyCode.UpArrow, 0.5f);
		Animal.SendMessage("BtnAttackDown");
		Level.Run(0.5f);
		GameManager.Instance.attackState = false;
		Animal.SendMessage("RunFastDown");
		Animal.SendMessage("BtnAttackDown");
		Level.Run(0.5f);
		// Neither the attack state nor fast run let the animal move or the camera tilt.
		Near(Vector3.zero, Animal.transform.position);
		Near(Vector3.zero, CameraAngles);
	}

	[Fact]
	public void Job12_DeadAnimalIgnoresKeysJoystickAndButton()
	{
		Animal.SendMessage("AnimalDied", true);
		Level.Hold(KeyCode.UpArrow, 0.5f);
		Level.joystick.Drag(1, 0);
		Level.Run(0.5f);
		Animal.SendMessage("BtnAttackDown");
		Level.Run(0.5f);
		Near(Vector3.zero, Animal.transform.position);
		Assert.True(Animal.animation["Attack"].enabled);
	}

	[Fact]
	public void Job13_IntroAttackThenHintsOneASecond()
	{
		Assert.True(Animal.animation["Attack"].enabled);
		Animal.SendMessage("showHelpScreenItems");
		Assert.True(Active("Hint1") && !Active("Hint2"));
		Level.Run(1);
		Assert.True(Active("Hint2") && !Active("Hint3"));
		Level.Run(1);
		Assert.True(Active("Hint3"));
	}

	[Fact]
	public void Job14_RemoveAdsFlagStopsAdRequests()
	{
		// The flag must start false; the finally block sets it back, because prefs are static and
		// shared by later tests.
		Assert.False(PlayerPrefsX.GetBool("cts_unlock_remove_ads"));
		PlayerPrefsX.SetBool("cts_unlock_remove_ads", true);
		try
		{
			Send("pauseButton");
			Assert.Empty(ConsoliAds.Instance.requests);
		}
		finally
		{
			PlayerPrefsX.SetBool("cts_unlock_remove_ads", false);
		}
	}

	[Fact]
	public void GetBoolGivesTheDefaultOnlyForAMissingKey()
	{
		Assert.True(PlayerPrefsX.GetBool("never saved", true));
		PlayerPrefsX.SetBool("saved false", false);
		Assert.False(PlayerPrefsX.GetBool("saved false", true));
		PlayerPrefs.SetInt("saved two", 2);
		// An int of 2 under the key reads as false, not as the default.
		Assert.False(PlayerPrefsX.GetBool("saved two"));
	}
}
