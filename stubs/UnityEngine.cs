// Stand-in for the Unity engine (UnityEngine): only the members the game calls, and the player loop
// that Unity runs. There is no physics engine and no renderer: bodies do not move by themselves, and
// the host (example/ and tests/) runs frames, sets Input, moves balls and raises collisions and
// triggers with SendMessage. Art and sounds are blank placeholders named by their path.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool (Object o) => o != null && !o.destroyed;

		public static void Destroy (Object o)
		{
			if (o != null)
			{
				PlayerLoop.destroying.Add (o);
			}
		}

		/// <summary>
		/// Finds only MonoBehaviours, including those on inactive objects; Unity skips inactive
		/// objects and finds other components too.
		/// </summary>
		public static T[] FindObjectsOfType<T> () => PlayerLoop.behaviours.OfType<T> ().ToArray ();
	}

	public class GameObject : Object
	{
		public Transform transform;
		internal List<Component> components = new List<Component> ();

		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent<RectTransform> ();
		}

		public bool activeSelf { get; private set; } = true;

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// Only the flag changes: no OnEnable or OnDisable is sent, and a pending Awake waits for
		/// the next Frame, whereas Unity runs it during SetActive.
		/// </summary>
		public void SetActive (bool value) => activeSelf = value;

		public T AddComponent<T> () where T : Component, new ()
		{
			T component = new T { gameObject = this };
			components.Add (component);
			if (component is MonoBehaviour behaviour)
			{
				PlayerLoop.behaviours.Add (behaviour);
				behaviour.Wake ();
			}
			return component;
		}

		public T GetComponent<T> () where T : Component => (T)components.Find (c => c is T);

		public void SendMessage (string methodName, object value = null)
		{
			// A message that no script handles is silently dropped here, while Unity reports an
			// error for it by default.
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour> ().ToArray ())
			{
				behaviour.Call (methodName, value);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;

		public T GetComponent<T> () where T : Component => gameObject.GetComponent<T> ();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public void StartCoroutine (IEnumerator routine) => PlayerLoop.StartCoroutine (this, routine);

		internal void Wake ()
		{
			if (!awoken && gameObject.activeInHierarchy)
			{
				awoken = true;
				Call ("Awake");
			}
		}

		// Message methods are found by name, private ones and those of base classes included.
		internal void Call (string methodName, object value = null)
		{
			for (System.Type type = GetType (); type != typeof (MonoBehaviour); type = type.BaseType)
			{
				MethodInfo method = type.GetMethod (methodName, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (method != null)
				{
					method.Invoke (this, method.GetParameters ().Length > 0 ? new[] { value } : null);
					return;
				}
			}
		}
	}

	// Runs the frames that Unity would: one call to Frame is one frame of 0.02 game seconds, scaled
	// by Time.timeScale; Run plays frames for a span of game seconds.
	public static class PlayerLoop
	{
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		internal static List<Object> destroying = new List<Object> ();
		private static List<Routine> routines = new List<Routine> ();
		private static float time;

		private class Routine
		{
			public Object owner;
			public IEnumerator body;
			public float at;
		}

		public static void Frame ()
		{
			time += Time.deltaTime;
			foreach (MonoBehaviour behaviour in behaviours.ToArray ())
			{
				behaviour.Wake ();
			}
			foreach (string message in new[] { "Start", "FixedUpdate", "Update" })
			{
				foreach (MonoBehaviour b in behaviours.ToArray ())
				{
					if (b && b.awoken && b.enabled && b.gameObject.activeInHierarchy && (message == "Start") != b.started)
					{
						b.started = true;
						b.Call (message);
					}
				}
			}
			foreach (Routine routine in routines.ToArray ())
			{
				// A routine ends only when its owner is destroyed; Unity also stops a behaviour's
				// coroutines when its object is deactivated.
				if (routine.owner != null && !routine.owner || time > routine.at && !Step (routine))
				{
					routines.Remove (routine);
				}
			}
			while (destroying.Count > 0)
			{
				Kill (destroying [0]);
				destroying.RemoveAt (0);
			}
			Input.wasPressed = Input.pressed;
		}

		public static void Run (float seconds)
		{
			for (float end = time + seconds; time < end;)
			{
				Frame ();
			}
		}

		// A coroutine or tween runs at once up to its first yield, then on later frames while its
		// owner lives.
		internal static void StartCoroutine (Object owner, IEnumerator body)
		{
			Routine routine = new Routine { owner = owner, body = body };
			if (Step (routine))
			{
				routines.Add (routine);
			}
		}

		private static bool Step (Routine routine)
		{
			if (!routine.body.MoveNext ())
			{
				return false;
			}
			routine.at = time + (routine.body.Current is WaitForSeconds wait ? wait.seconds : 0);
			return true;
		}

		private static void Kill (Object o)
		{
			if (!o)
			{
				return;
			}
			o.destroyed = true;
			if (o is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray ())
				{
					Kill (child.gameObject);
				}
				foreach (Component component in go.components)
				{
					Kill (component);
				}
				go.transform.parent?.children.Remove (go.transform);
			} else if (o is MonoBehaviour behaviour)
			{
				behaviours.Remove (behaviour);
				if (behaviour.awoken)
				{
					behaviour.Call ("OnDestroy");
				}
			}
		}
	}

	public class Transform : Component
	{
		public Transform parent { get; private set; }
		internal List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation;

		public Vector3 position
		{
			// Local offsets are simply added, ignoring the parents' rotation and scale, which
			// Unity applies.
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}

		public void SetParent (Transform p, bool worldPositionStays = true)
		{
			Vector3 world = position;
			parent?.children.Remove (this);
			parent = p;
			p?.children.Add (this);
			if (worldPositionStays)
			{
				position = world;
			}
		}

		public void SetAsLastSibling ()
		{
			parent?.children.Remove (this);
			parent?.children.Add (this);
		}

		/// <summary>
		/// Matches only a direct child's name; Unity's Find also follows paths such as a/b.
		/// </summary>
		public Transform Find (string childName) => children.Find (c => c.gameObject.name == childName);
	}

	public class RectTransform : Transform
	{
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 up => new Vector2 (0, 1);
		public static Vector2 down => new Vector2 (0, -1);
		public static Vector2 zero => new Vector2 ();
		public float magnitude => ((Vector3)this).magnitude;

		public static Vector2 operator + (Vector2 a, Vector2 b) => new Vector2 (a.x + b.x, a.y + b.y);
		public static Vector2 operator - (Vector2 a, Vector2 b) => new Vector2 (a.x - b.x, a.y - b.y);
		public static Vector2 operator * (Vector2 a, float f) => new Vector2 (a.x * f, a.y * f);

		public static Vector2 Reflect (Vector2 d, Vector2 n) => d - n * 2 * (d.x * n.x + d.y * n.y);

		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y);
		public static implicit operator Vector2 (Vector3 v) => new Vector2 (v.x, v.y);
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3 (float x, float y, float z = 0)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 up => new Vector3 (0, 1);
		public static Vector3 right => new Vector3 (1, 0);
		public static Vector3 back => new Vector3 (0, 0, -1);
		public static Vector3 one => new Vector3 (1, 1, 1);
		public float magnitude => System.MathF.Sqrt (x * x + y * y + z * z);
		public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : this;

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float f) => new Vector3 (a.x * f, a.y * f, a.z * f);

		/// <summary>
		/// A zero vector gives NaN here, while Unity returns 0.
		/// </summary>
		public static float Angle (Vector3 a, Vector3 b) => System.MathF.Acos (Mathf.Clamp ((a.x * b.x + a.y * b.y + a.z * b.z) / (a.magnitude * b.magnitude), -1, 1)) * Mathf.Rad2Deg;
	}

	// The game is flat: a rotation here turns about the z axis alone.
	public struct Quaternion
	{
		private float z;

		public static Quaternion Euler (float x, float y, float z) => new Quaternion { z = z };

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			float c = System.MathF.Cos (q.z * Mathf.Deg2Rad), s = System.MathF.Sin (q.z * Mathf.Deg2Rad);
			return new Vector3 (v.x * c - v.y * s, v.x * s + v.y * c, v.z);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color (float r, float g, float b, float a = 1)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color red => new Color (1, 0, 0);
		public static Color green => new Color (0, 1, 0);
		public static Color white => new Color (1, 1, 1);
		public static Color clear => new Color (0, 0, 0, 0);
	}

	public static class Mathf
	{
		public const float Rad2Deg = 180 / System.MathF.PI;
		public const float Deg2Rad = System.MathF.PI / 180;

		public static float Log (float f, float p) => (float)System.Math.Log (f, p);
		public static float Abs (float f) => System.MathF.Abs (f);
		public static float Atan2 (float y, float x) => System.MathF.Atan2 (y, x);
		public static float Clamp (float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static float Clamp01 (float value) => Clamp (value, 0, 1);
		public static int Max (int a, int b) => System.Math.Max (a, b);
	}

	public static class Random
	{
		private static System.Random random = new System.Random ();

		public static float value => (float)random.NextDouble ();

		public static int Range (int min, int max) => random.Next (min, max);
	}

	// The host sets where the mouse is and whether button 0 is pressed; down and up are the frames
	// where that changes.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool pressed;
		internal static bool wasPressed;

		/// <summary>
		/// The button number is ignored: every button reads the one pressed flag.
		/// </summary>
		public static bool GetMouseButton (int button) => pressed;
		public static bool GetMouseButtonDown (int button) => pressed && !wasPressed;
		public static bool GetMouseButtonUp (int button) => !pressed && wasPressed;
	}

	public static class Screen
	{
		public static int width => 720;
		public static int height => 1280;
	}

	// One fixed step runs each frame, and both steps are scaled by timeScale.
	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime => 0.02f * timeScale;
		public static float fixedDeltaTime => deltaTime;
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, object> values = new Dictionary<string, object> ();

		/// <summary>
		/// Values live in memory for this run only, unlike Unity, which saves them on disk.
		/// </summary>
		public static int GetInt (string key, int defaultValue = 0) => values.TryGetValue (key, out object v) ? (int)v : defaultValue;
		public static string GetString (string key, string defaultValue = "") => values.TryGetValue (key, out object v) ? (string)v : defaultValue;
		public static void SetInt (string key, int value) => values [key] = value;
		public static void SetString (string key, string value) => values [key] = value;
		public static void DeleteAll () => values.Clear ();
	}

	public static class Debug
	{
		public static void Log (object message) => System.Console.WriteLine (message);
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds (float seconds) => this.seconds = seconds;
	}

	public static class Resources
	{
		/// <summary>
		/// Never null: a path with no asset still gives a new placeholder, whereas Unity returns
		/// null.
		/// </summary>
		public static T Load<T> (string path) where T : Object, new () => new T { name = path };
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
	}

	// There is no audio device: a clip played is only named on the console.
	public class AudioSource : Behaviour
	{
		public static void PlayClipAtPoint (AudioClip clip, Vector3 position, float volume) => Debug.Log ("sound " + clip.name);
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
	}

	public class Collider2D : Component
	{
	}

	public class Collision2D
	{
		public GameObject gameObject;
	}
}
