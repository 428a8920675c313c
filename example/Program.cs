// The start program: does the engine's part for the level. It lays out the level's scene the way
// the scripts find it, runs frames and turns typed commands into keys, joystick drags and button
// messages. Usage: dotnet run --project example [MODE [LEVEL]], then one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Level
{
	/// <summary>
	/// Index of the level scene; LayOut treats any other index as the main menu and lays out
	/// nothing.
	/// </summary>
	public const int Scene = 1;
	/// <summary>
	/// Every object Add made in the current layout, inactive ones too, in creation order; Show and
	/// the tests walk it to reach objects that GameObject.Find cannot see.
	/// </summary>
	public static readonly List<GameObject> objects = new List<GameObject>();
	public static JoystickCircle joystick;

	/// <summary>Chooses the mode and level as the game's menus would, and loads the level.</summary>
	public static void Start(int mode, int level)
	{
		GameManager.Instance.selectedMode = mode;
		GameManager.Instance.currentLevel = level;
		ConsoliAds.Instance.rateUsURL = "https://store.example/apps/this-game";
		// Must be set before the first Frame, since the requested load happens at the end of that
		// frame and calls Engine.LayOut.
		Engine.LayOut = LayOut;
		Application.LoadLevel(Scene);
		// The first frame loads the scene, the second starts its scripts.
		Engine.Frame();
		Engine.Frame();
	}

	public static void Run(float seconds)
	{
		// Frames run = seconds / 0.02 rounded: 1.5 s gives 75 frames; 0.01 s gives Math.Round(0.5)
		// = 0, so no frame. At time scale 0 the frames still run but level time does not advance.
		for (int i = (int)Math.Round(seconds / Time.fixedDeltaTime); i > 0; i--) Engine.Frame();
	}

	/// <summary>Holds an arrow key down for that many seconds of frames.</summary>
	public static void Hold(KeyCode key, float seconds)
	{
		Engine.Hold(key, true);
		Run(seconds);
		Engine.Hold(key, false);
	}

	/// <summary>
	/// The GameObject constructor already puts the object in the engine's scene; objects is a
	/// second, ordered record for this layout.
	/// </summary>
	static GameObject Add(string name, float x = 0, float y = 0, float z = 0, bool active = true)
	{
		GameObject o = new GameObject(name);
		o.transform.position = new Vector3(x, y, z);
		o.SetActive(active);
		objects.Add(o);
		return o;
	}

	/// <summary>Lays out the level's objects; blank objects stand for its art.</summary>
	static void LayOut(int scene)
	{
		// LayOut runs on every load, including replays, so earlier loads' objects are dropped
		// here.
		objects.Clear();
		if (scene != Scene)
		{
			Console.WriteLine("Scene " + scene + " is the game's main menu, which is not part of this code.");
			return;
		}
		foreach (string name in new[] { "DialogBox", "GameOverText", "WinText", "PauseText", "ResumeBtn", "NextButton", "Boxes", "Pin", "Choor", "PauseBtn" })
			Add(name);
		Add("HelpScreen", 0, 0, 2);
		Add("HelpDialog1", 0, 2.6f, 6);
		Add("HelpDialog2", 0, 2.6f, 6);
		for (int i = 1; i <= 3; i++) Add("Box" + i, 2 * i, 0, 4);
		for (int i = 1; i <= 7; i++) Add("LevelPre" + i, 0, -10, 1);
		// Status and the tests read this width as the time left.
		Add("TimeBar").AddComponent<tk2dSlicedSprite>().dimensions = new Vector2(120, 14);
		foreach (string name in new[] { "FuelSound", "gameoversound", "wingamesound", "BoxSound" })
			Add(name).AddComponent<AudioSource>();
		Add("Main Camera", 0, 3.17f, -7.76f).AddComponent<Camera>();
		joystick = Add("Joystick").AddComponent<JoystickCircle>();
		GameObject attackButton = Add("AttackBtn");
		// Starts inactive, so GameObject.Find cannot see it; the controller gets it by reference
		// instead.
		GameObject loadingBG = Add("LoadingBG", active: false);
		GameObject loadingBar = Add("LoadingBar");
		loadingBar.AddComponent<tk2dSlicedSprite>().dimensions = new Vector2(1, 20);

		GameObject animal = Add("Animal");
		animal.AddComponent<CharacterController>();
		animal.AddComponent<Animation>();
		animal.AddComponent<AudioSource>();
		PlayerControll player = animal.AddComponent<PlayerControll>();
		player.joystickCircle = joystick;
		player.walkClip = new AudioClip { name = "walk", length = 1 };
		player.runClip = new AudioClip { name = "run", length = 1 };
		// The hints start inactive and are reachable only through this array and objects.
		player.helpScreenItems = new[] { Add("Hint1", active: false), Add("Hint2", active: false), Add("Hint3", active: false) };

		Controller controller = Add("Controller").AddComponent<Controller>();
		// These Finds work only because the named objects were added active above; moving the Adds
		// below would leave nulls.
		controller.cameraArray = new[] { GameObject.Find("Main Camera") };
		controller.loadingBar = loadingBar;
		controller.loadingBG = loadingBG;
		controller.pauseBtn = GameObject.Find("PauseBtn");
		controller.attackBtn = controller.Attackbtn = attackButton;
		controller.circle = joystick.gameObject;
		controller.player = animal;
		controller.choor = GameObject.Find("Choor");
	}

	/// <summary>Sends what a level button sends; ARG is a number, true/false or an object's name.</summary>
	public static void Send(string objectName, string message, string arg = null)
	{
		// Find sees active objects only, so a button on an inactive object is rejected.
		GameObject target = GameObject.Find(objectName);
		if (target == null) throw new ArgumentException("no active object " + objectName);
		// Tried in order int, bool, then object name: "3" gives 3, "true" gives true, "Pin" gives
		// that active object or null.
		object value = arg == null ? null : int.TryParse(arg, out int n) ? n : bool.TryParse(arg, out bool b) ? b : GameObject.Find(arg);
		target.SendMessage(message, value);
	}
}

static class Program
{
	/// <summary>
	/// Invariant culture, so "1.5" parses the same under any locale.
	/// </summary>
	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	static void Main(string[] args)
	{
		// Mode and level default to 1; a non-number throws here, outside the command loop's error
		// handling.
		Level.Start(args.Length > 0 ? int.Parse(args[0]) : 1, args.Length > 1 ? int.Parse(args[1]) : 1);
		Console.WriteLine(Status());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			// Any failure, including a missing word, is printed and the loop goes on;
			// GetBaseException reaches the script's own exception through the reflection wrapper.
			try { Command(w); }
			catch (Exception e) { Console.WriteLine("error: " + e.GetBaseException().Message); }
			Console.WriteLine(Status());
		}
	}

	static void Command(string[] w)
	{
		switch (w[0])
		{
			case "wait": Level.Run(F(w[1])); break;
			// "up" becomes "upArrow", parsed ignoring case to KeyCode.UpArrow.
			case "key": Level.Hold(Enum.Parse<KeyCode>(w[1] + "Arrow", true), F(w[2])); break;
			case "stick":
				Level.joystick.Drag(F(w[1]), F(w[2]));
				Level.Run(F(w[3]));
				Level.joystick.Release();
				break;
			case "send": Level.Send(w[1], w[2], w.Length > 3 ? w[3] : null); break;
			case "score": Preferences.Instance.Score = int.Parse(w[1]); break;
			case "death": GameManager.Instance.Death = true; break;
			case "show": Show(); break;
			default:
				Console.WriteLine("commands: wait S | key up|down|left|right S | stick X Y S | send OBJECT MESSAGE [ARG] | score N | death | show");
				break;
		}
	}

	static string Status()
	{
		// "-" when no active TimeBar exists, as in scene 0.
		GameObject bar = GameObject.Find("TimeBar");
		return string.Format("time left {0} | time scale {1} | audio {2} | scene {3} | level {4} | score {5} | trackcounter {6} | ads [{7}]",
			bar == null ? "-" : bar.GetComponent<tk2dSlicedSprite>().dimensions.x.ToString("0.0"), Time.timeScale,
			AudioListener.pause ? "paused" : "on", Application.loadedLevel, GameManager.Instance.currentLevel,
			Preferences.Instance.Score, PlayerPrefs.GetInt("trackcounter"), string.Join(",", ConsoliAds.Instance.requests));
	}

	static void Show()
	{
		foreach (GameObject o in Level.objects)
		{
			if (!o.activeSelf) continue;
			Transform t = o.transform;
			string line = "  " + o.name + " " + t.position;
			// A w of magnitude near 1 means almost no rotation, so none is printed.
			if (Math.Abs(t.rotation.w) < 0.99999f) line += " rotation " + t.rotation.eulerAngles;
			// Compares against the stub Vector3's text, which prints whole numbers without
			// decimals.
			if (t.localScale.ToString() != "(1, 1, 1)") line += " scale " + t.localScale;
			tk2dSlicedSprite sprite = o.GetComponent<tk2dSlicedSprite>();
			if (sprite != null) line += " size " + sprite.dimensions;
			if (o.animation != null) line += " animation " + o.animation.playing;
			if (o.audio != null) line += o.audio.isPlaying ? " sound " + (o.audio.clip?.name ?? "playing") : " silent";
			Console.WriteLine(line);
		}
	}
}
