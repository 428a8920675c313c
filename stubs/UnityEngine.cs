// Stand-in for the Unity 4 engine, the game's host, which is not on these machines. It holds only
// what the level's scripts and the other stand-ins call, in a flat scene (local is world) that draws
// nothing, and the Engine class through which a host runs frames, holds keys and lays out scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public override string ToString() => $"({x:0.##}, {y:0.##})";
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
		/// <summary>
		/// Unity prints vectors with one decimal, as (1.0, 1.0, 1.0); this stub drops trailing
		/// zeros and gives (1, 1, 1).
		/// </summary>
		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	/// <summary>A rotation; Euler angles apply z, then x, then y, in degrees, as Unity's do.</summary>
	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		static Quaternion Axis(float degrees, float ax, float ay, float az)
		{
			float half = degrees / Mathf.Rad2Deg / 2, sin = MathF.Sin(half);
			return new Quaternion(ax * sin, ay * sin, az * sin, MathF.Cos(half));
		}

		public static Quaternion Euler(float x, float y, float z) => Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1);
		public static Quaternion Euler(Vector3 angles) => Euler(angles.x, angles.y, angles.z);

		/// <summary>Faces forward with the world's up kept up.</summary>
		public static Quaternion LookRotation(Vector3 forward) => Euler(
			-MathF.Atan2(forward.y, MathF.Sqrt(forward.x * forward.x + forward.z * forward.z)) * Mathf.Rad2Deg,
			MathF.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, 0);

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
			return new Vector3(r.x, r.y, r.z);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Math.Clamp(t, 0, 1);
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w, sign = dot < 0 ? -1 : 1;
			float angle = MathF.Acos(Math.Min(1, dot * sign)), sin = MathF.Sin(angle);
			float wa = sin < 1e-5f ? 1 - t : MathF.Sin((1 - t) * angle) / sin;
			float wb = (sin < 1e-5f ? t : MathF.Sin(t * angle) / sin) * sign;
			return new Quaternion(wa * a.x + wb * b.x, wa * a.y + wb * b.y, wa * a.z + wb * b.z, wa * a.w + wb * b.w);
		}

		public Vector3 eulerAngles
		{
			get
			{
				float pitch = MathF.Asin(Math.Clamp(-2 * (y * z - w * x), -1, 1));
				float yaw = MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
				float roll = MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				return new Vector3(Degrees(pitch), Degrees(yaw), Degrees(roll));
			}
		}

		static float Degrees(float radians) => (radians * Mathf.Rad2Deg % 360 + 360) % 360;
	}

	public static class Mathf
	{
		public const float Rad2Deg = 57.29578f;
		public static float Abs(float f) => Math.Abs(f);
	}

	/// <summary>Times are in scaled seconds; a frame of the stand-in is fixedDeltaTime * timeScale.</summary>
	public static class Time
	{
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		public static float deltaTime { get; internal set; }
		public static float timeSinceLevelLoad => (float)Engine.levelTime;
	}

	public static class AudioListener
	{
		public static bool pause;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public enum KeyCode { UpArrow, DownArrow, LeftArrow, RightArrow }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		public static bool GetKey(KeyCode key) => held.Contains(key);
	}

	/// <summary>Kept in memory and empty at start.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int value) ? value : defaultValue;
		public static void SetInt(string key, int value) => ints[key] = value;
		public static bool HasKey(string key) => ints.ContainsKey(key);
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string openedURL { get; private set; }

		/// <summary>Takes effect at the end of the frame, as in Unity.</summary>
		public static void LoadLevel(int index) => Engine.pendingLevel = index;

		public static void OpenURL(string url)
		{
			openedURL = url;
			// Unity opens the address in the system's browser; this stub only records and prints
			// it.
			Debug.Log("Opening " + url);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Transform
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Vector3 localPosition { get => position; set => position = value; }
		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
	}

	public class GameObject
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		public readonly Transform transform = new Transform();
		public string name;
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name)
		{
			this.name = name;
			scene.Add(this);
		}

		public AudioSource audio => GetComponent<AudioSource>();
		public Camera camera => GetComponent<Camera>();
		public Animation animation => GetComponent<Animation>();
		public T GetComponent<T>() where T : Component => (T)components.Find(c => c is T);

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public void SetActive(bool value) => activeSelf = value;

		/// <summary>Sees active objects only.</summary>
		public static GameObject Find(string name) => scene.Find(o => o.activeSelf && o.name == name);

		/// <summary>Calls the method of that name, private ones too, on each of the object's
		/// behaviours, and starts it as a coroutine when it returns IEnumerator.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (Component component in components.ToArray())
				received |= component is MonoBehaviour behaviour && behaviour.Call(methodName, value);
			if (!received) Debug.Log("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public AudioSource audio => gameObject.audio;
		public Camera camera => gameObject.camera;
		public Animation animation => gameObject.animation;
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		/// <summary>
		/// Unity's Destroy takes effect only after the current frame's updates; this stub removes
		/// the component at once.
		/// </summary>
		public static void Destroy(Component component) => component.gameObject.components.Remove(component);
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		/// <summary>Runs the routine to its first yield at once.</summary>
		public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);

		internal bool Call(string methodName, object value = null)
		{
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null) return false;
			object result = method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
			if (result is IEnumerator routine) StartCoroutine(routine);
			return true;
		}
	}

	public class Camera : Component { }

	public class AudioClip
	{
		public string name;
		public float length;
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public float pitch = 1;
		bool playing;
		float startedAt;

		/// <summary>A clip stops at its end; a source without a clip plays until stopped.</summary>
		public bool isPlaying => playing && (clip == null || Time.timeSinceLevelLoad - startedAt < clip.length);

		public void Play()
		{
			playing = true;
			startedAt = Time.timeSinceLevelLoad;
		}

		public void Stop() => playing = false;
	}

	public class AnimationState
	{
		public bool enabled;
	}

	public class Animation : Component
	{
		public string playing { get; private set; }
		/// <summary>
		/// Unity gives null for a name with no clip; this stub gives a fresh state for any name,
		/// and setting its enabled changes nothing.
		/// </summary>
		public AnimationState this[string name] => new AnimationState { enabled = name == playing };
		public void Play(string name) => playing = name;
	}

	/// <summary>Moves against a floor at y = 0.</summary>
	public class CharacterController : Component
	{
		public bool isGrounded { get; private set; }

		public void Move(Vector3 motion)
		{
			Vector3 position = transform.position + motion;
			isGrounded = position.y <= 0;
			if (isGrounded) position.y = 0;
			transform.position = position;
		}
	}

	/// <summary>The host's side of the stand-in.</summary>
	public static class Engine
	{
		/// <summary>Called with the scene's index on each load, to lay out its objects.</summary>
		public static Action<int> LayOut;
		internal static double levelTime;
		internal static int? pendingLevel;
		static int frame;
		static readonly List<(MonoBehaviour owner, IEnumerator routine, double wakeAt, int frame)> waiting =
			new List<(MonoBehaviour, IEnumerator, double, int)>();

		public static void Hold(KeyCode key, bool down)
		{
			if (down) Input.held.Add(key);
			else Input.held.Remove(key);
		}

		/// <summary>One frame: Start where due, FixedUpdate unless time is frozen, Update, due
		/// coroutines, then a requested scene load.</summary>
		public static void Frame()
		{
			frame++;
			// In Unity deltaTime follows real frame time; here every frame lasts exactly
			// fixedDeltaTime times timeScale, so 0 while frozen.
			Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
			levelTime += Time.deltaTime;
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject o in GameObject.scene.ToArray())
				foreach (Component c in o.components)
					if (c is MonoBehaviour b) behaviours.Add(b);
			foreach (MonoBehaviour b in behaviours)
				if (!b.started && b.gameObject.activeSelf) { b.started = true; b.Call("Start"); }
			// Unity may run FixedUpdate zero or several times per frame; this stub runs it exactly
			// once per unfrozen frame.
			if (Time.timeScale > 0) Each(behaviours, "FixedUpdate");
			Each(behaviours, "Update");
			foreach (var w in waiting.ToArray())
			{
				if (!w.owner.gameObject.activeSelf) waiting.Remove(w);
				else if (w.frame < frame && levelTime >= w.wakeAt - 1e-6)
				{
					waiting.Remove(w);
					Resume(w.owner, w.routine);
				}
			}
			if (pendingLevel is int level)
			{
				pendingLevel = null;
				GameObject.scene.Clear();
				waiting.Clear();
				levelTime = 0;
				Application.loadedLevel = level;
				LayOut?.Invoke(level);
			}
		}

		static void Each(List<MonoBehaviour> behaviours, string methodName)
		{
			foreach (MonoBehaviour b in behaviours)
				if (b.started && b.gameObject.activeSelf && b.gameObject.components.Contains(b)) b.Call(methodName);
		}

		internal static void Resume(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
				waiting.Add((owner, routine, levelTime + ((routine.Current as WaitForSeconds)?.seconds ?? 0), frame));
		}
	}
}
