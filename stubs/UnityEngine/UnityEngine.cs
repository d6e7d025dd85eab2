/* A plain stand-in for the Unity engine: just what the game's scripts and example/ call. */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class SerializeField : Attribute {}

public class Object {
	internal bool _dead;
	internal virtual bool Dead => _dead;

	public static bool operator == (Object a, Object b) => a is null || a.Dead ? b is null || b.Dead : ReferenceEquals(a, b);
	public static bool operator != (Object a, Object b) => !(a == b);
	public static implicit operator bool (Object o) => o != null;

	/// <summary>
	/// Copies only the prefab's own components, shallowly and sharing their references, and ignores
	/// the rotation; Unity also copies children and remaps references inside the copy.
	/// </summary>
	public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
		GameObject prefab = (GameObject)original, clone = new GameObject(prefab.name);
		clone.transform.position = position;
		foreach (Component c in prefab._components.Skip(1))
			clone.Add((Component)c.MemberwiseClone());
		return clone;
	}

	/// <summary>
	/// Takes effect at once; Unity destroys at the end of the current frame.
	/// </summary>
	public static void Destroy (Object o) {
		o._dead = true;
		if (o is Component c)
			c.gameObject._components.Remove(c);
		else if (GameObject._all.Remove((GameObject)o))
			foreach (Transform child in ((GameObject)o).transform._children)
				Destroy(child.gameObject);
	}

	public static T[] FindObjectsOfType<T> () where T : Component => Live<T>().ToArray();

	internal static IEnumerable<T> Live<T> () where T : Component =>
		GameObject._all.ToArray().SelectMany(g => g.GetComponents<T>()).Where(c => c.gameObject.activeInHierarchy && !c.Dead);
}

public class GameObject : Object {
	internal static List<GameObject> _all = new();
	internal List<Component> _components = new();
	public string name, tag = "Untagged";
	public bool activeSelf = true;
	public Transform transform;

	public GameObject (string name) {
		this.name = name;
		_all.Add(this);
		transform = AddComponent<Transform>();
	}

	/// <summary>
	/// Finds inactive objects too, unlike Unity, which returns only active ones.
	/// </summary>
	public static GameObject Find (string name) => _all.Find(g => g.name == name);

	public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
	public void SetActive (bool value) => activeSelf = value;
	public T AddComponent<T> () where T : Component, new() => (T)Add(new T());

	internal Component Add (Component c) {
		c.gameObject = this;
		_components.Add(c);
		// Awake runs even on an inactive object, unlike Unity, which waits until the object
		// becomes active.
		c.Send("Awake");
		return c;
	}

	public T GetComponent<T> () => GetComponents<T>().FirstOrDefault();
	public T[] GetComponents<T> () => _components.OfType<T>().ToArray();
}

public class Component : Object {
	public GameObject gameObject;
	public Transform transform => gameObject.transform;
	internal override bool Dead => _dead || gameObject._dead;

	public bool CompareTag (string tag) => gameObject.tag == tag;
	public T GetComponent<T> () => gameObject.GetComponent<T>();
	public T[] GetComponents<T> () => gameObject.GetComponents<T>();
	/// <summary>
	/// Includes inactive children, which Unity skips by default.
	/// </summary>
	public T[] GetComponentsInChildren<T> () => GetComponents<T>().Concat(transform._children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();

	internal void Send (string message, params object[] args) =>
		GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
}

public class Behaviour : Component {
	public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
	internal bool _started;
}

public class Transform : Component {
	internal List<Transform> _children = new();
	private Transform _parent;
	public Vector3 localPosition, localScale = new(1, 1, 1);

	public Transform parent {
		get => _parent;
		// Keeps the local position, so the world position moves; Unity keeps the world position.
		set { _parent = value; value?._children.Add(this); }
	}

	public Vector3 position {
		get => _parent ? _parent.position + localPosition : localPosition;
		set => localPosition = _parent ? value - _parent.position : value;
	}

	public Transform FindChild (string name) => _children.Find(c => c.gameObject.name == name);
}

public enum ForceMode2D { Impulse }

public class Rigidbody2D : Component {
	internal Vector3 _velocity;
	public void AddForce (Vector2 force, ForceMode2D mode) => _velocity += new Vector3(force.x, force.y);
}

public class Collision2D {
	public GameObject gameObject;
}

public class Collider2D : Behaviour {
	public bool isTrigger;
}

public class BoxCollider2D : Collider2D {
	public Vector2 size = new(1, 1);
	private static HashSet<(BoxCollider2D, BoxCollider2D)> _touching = new();

	internal static void Step () {
		BoxCollider2D[] all = Live<BoxCollider2D>().ToArray();
		var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
		for (int i = 0; i < all.Length; i++)
			for (int j = i + 1; j < all.Length; j++)
				if (all[i].gameObject != all[j].gameObject && all[i].Overlaps(all[j]))
					now.Add((all[i], all[j]));
		foreach (var (a, b) in now.Union(_touching)) {
			string message = !now.Contains((a, b)) ? "Exit2D" : _touching.Contains((a, b)) ? "Stay2D" : "Enter2D";
			a.Tell(b, message);
			b.Tell(a, message);
		}
		_touching = now;
	}

	private bool Overlaps (BoxCollider2D other) {
		Vector3 d = transform.position - other.transform.position;
		return Math.Abs(d.x) < (size.x + other.size.x) / 2 && Math.Abs(d.y) < (size.y + other.size.y) / 2;
	}

	/// <summary>
	/// Messages go to any overlapping pair, with or without a Rigidbody2D, and overlaps are never
	/// pushed apart, unlike Unity.
	/// </summary>
	private void Tell (BoxCollider2D other, string message) {
		bool trigger = isTrigger || other.isTrigger;
		foreach (MonoBehaviour script in Dead ? new MonoBehaviour[0] : GetComponents<MonoBehaviour>())
			script.Send((trigger ? "OnTrigger" : "OnCollision") + message, trigger ? other : new Collision2D { gameObject = other.gameObject });
	}
}

public class SpriteRenderer : Component {
	public Color color = Color.white;
	public int sortingOrder;
}

public class Animator : Behaviour {
	private Dictionary<string, bool> _bools = new();
	public bool GetBool (string name) => _bools.GetValueOrDefault(name);
	public void SetBool (string name, bool value) => _bools[name] = value;
}

public class AudioSource : Behaviour {
	public bool isPlaying;
	public void Play () => isPlaying = true;
}

public class Camera : Behaviour {
	public static Camera main;
	public float orthographicSize = 5;
	private void Awake () => main = this;
}

public static class Application {
	public static bool isPlaying = true, quit;
	public static void Quit () => quit = true;

	/* the host's frame: Start once, Update, LateUpdate, then physics */
	public static void Frame (params KeyCode[] held) {
		Input._previous = Input._held;
		Input._held = new(held);
		Time.time += Time.deltaTime;
		foreach (MonoBehaviour b in Scripts().Where(b => !b._started)) {
			b._started = true;
			b.Send("Start");
		}
		foreach (string message in new[] { "Update", "LateUpdate" })
			foreach (MonoBehaviour b in Scripts().Where(b => b._started))
				b.Send(message);
		foreach (Rigidbody2D body in Object.Live<Rigidbody2D>()) {
			body._velocity.y -= 9.81f * Time.deltaTime;
			body.transform.position += body._velocity * Time.deltaTime;
		}
		BoxCollider2D.Step();
	}

	private static IEnumerable<MonoBehaviour> Scripts () => Object.Live<MonoBehaviour>().Where(b => b.enabled);
}

public static class Resources {
	private static Dictionary<string, GameObject> _prefabs = new();

	public static void Add (GameObject prefab) {
		GameObject._all.Remove(prefab);
		_prefabs[prefab.name] = prefab;
	}

	public static Object Load (string path) => _prefabs[path];
}

public enum KeyCode { F1, F2, Escape, UpArrow, DownArrow, LeftArrow, RightArrow }

public static class Input {
	internal static HashSet<KeyCode> _held = new(), _previous;
	public static bool GetKeyDown (KeyCode key) => _held.Contains(key) && !_previous.Contains(key);
	/// <summary>
	/// Jumps straight to -1, 0 or 1; Unity smooths keyboard axes.
	/// </summary>
	public static float GetAxis (string axisName) => axisName == "Horizontal" ? Held(KeyCode.RightArrow) - Held(KeyCode.LeftArrow) : Held(KeyCode.UpArrow) - Held(KeyCode.DownArrow);
	private static int Held (KeyCode key) => _held.Contains(key) ? 1 : 0;
}

public static class Time {
	/// <summary>
	/// Fixed, unlike Unity, where it varies from frame to frame.
	/// </summary>
	public const float deltaTime = 1 / 60f;
	public static float time;
}

public static class Screen {
	public static int width = 1280, height = 720;
}

public static class Debug {
	public static void LogWarning (object message) => Console.WriteLine(message);
}

public static class Gizmos {
	public static Color color;
	public static void DrawLine (Vector3 from, Vector3 to) {}
}

public static class Mathf {
	public static bool Approximately (float a, float b) => Math.Abs(a - b) < 1e-6f;
	public static float Min (float a, float b) => Math.Min(a, b);
}

public static class Random {
	private static System.Random _random = new();
	public static float Range (float min, float max) => min + (float)_random.NextDouble() * (max - min);
	public static int Range (int min, int max) => _random.Next(min, max);
}

public record struct Vector2(float x, float y);

public record struct Vector3(float x, float y, float z = 0) {
	public static Vector3 zero => default;
	public static Vector3 operator + (Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator - (Vector3 a, Vector3 b) => a + b * -1;
	public static Vector3 operator * (Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
	public static float Distance (Vector3 a, Vector3 b) { Vector3 d = a - b; return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z); }
	public static Vector3 Lerp (Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

	public static Vector3 MoveTowards (Vector3 current, Vector3 target, float maxDistanceDelta) =>
		Distance(current, target) <= maxDistanceDelta ? target : Lerp(current, target, maxDistanceDelta / Distance(current, target));
}

public struct Quaternion {
	public static Quaternion identity => default;
}

public record struct Color(float r, float g, float b, float a = 1) {
	public static Color white => new(1, 1, 1);
	public static Color red => new(1, 0, 0);
}

public record struct Keyframe(float time, float value);

public class AnimationCurve {
	private Keyframe[] _keys;
	public AnimationCurve (params Keyframe[] keys) => _keys = keys;

	/// <summary>
	/// Interpolates linearly; Unity's curve is smooth between keys.
	/// </summary>
	public float Evaluate (float time) {
		int i = Array.FindIndex(_keys, k => k.time > time);
		if (i <= 0)
			return _keys[i < 0 ? _keys.Length - 1 : 0].value;
		Keyframe a = _keys[i - 1], b = _keys[i];
		return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
	}
}
