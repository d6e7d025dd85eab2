/* The engine's host: builds the level, feeds the typed keys, runs the frames. */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// Registers the three prefabs, installs Build as scene 0 and loads it, so every object exists
// before the first frame runs.
Level.Load();
// Each input line is a KeyCode name or "wait", optionally followed by a frame count; the loop ends
// at end of input or once a script sets Application.quit.
for (string line; !Application.quit && (line = Console.ReadLine()) != null; ) {
	string[] words = line.Split(' ');
	// The key is parsed by its exact enum name, so an unknown or misspelled word throws and stops
	// the host; "wait" holds no key.
	KeyCode[] keys = words[0] == "wait" ? new KeyCode[0] : new[] { Enum.Parse<KeyCode>(words[0]) };
	// With no count one frame runs, and a count of 0 or less runs none, though the state is still
	// printed; "UpArrow 30" runs 30 frames holding UpArrow and stops early if a frame quits.
	for (int i = words.Length > 1 ? int.Parse(words[1]) : 1; i > 0 && !Application.quit; i--)
		Application.Frame(keys);
	Console.WriteLine(Level.Show());
}

public static class Level {

	/// <summary>
	/// Resources.Add takes each prefab out of the live object list, so prefabs never update,
	/// collide or get destroyed by LoadScene; they are reachable only by name through
	/// Resources.Load.
	/// </summary>
	public static void Load () {
		Resources.Add(Drop("Blood"));
		Resources.Add(Drop("Metal"));
		Resources.Add(Make("Sheep").AddComponent<SpriteRenderer>().gameObject);
		SceneManager.scenes[0] = Build;
		SceneManager.LoadScene(0);
	}

	/// <summary>
	/// Builds one status line from objects found by name, such as "... friends 0/2 tokens 1.00 0.33
	/// 0.00 hero 0.00,-3.00", then adds the optional suffixes in this order.
	/// </summary>
	public static string Show () {
		Vector3 hero = Hero.Instance.transform.position;
		// Tokens holds no Image itself; each of its Token children holds one on its _filler child,
		// so this yields one fill per token in creation order.
		string fills = string.Join(" ", GameObject.Find("Tokens").transform.GetComponentsInChildren<Image>().Select(i => i.fillAmount.ToString("0.00")));
		return $"time {Label("Time")} friends {Label("Friends")} tokens {fills} hero {hero.x:0.00},{hero.y:0.00}"
			+ (Hero.Instance.IsHidden() ? " hidden" : "")
			+ (GameObject.Find("Game Over").activeSelf ? " GAME OVER" : "")
			+ (GameObject.Find("Victory").activeSelf ? " VICTORY" : "");
	}

	private static string Label (string name) => GameObject.Find(name).GetComponent<Text>().text;

	private static void Build () {
		GameObject heroObject = Sprite("Hero", 0, -3, 0.5f, false);
		heroObject.tag = "Player";
		heroObject.AddComponent<DepthSorter>();
		Hero hero = heroObject.AddComponent<Hero>();
		// Starts disabled, so it neither moves nor gains tokens until enabled; the tests expect F1
		// to enable it along with the camera controller.
		hero.enabled = false;

		GameObject rig = Make("Camera Rig");
		Box(rig, 1, true);
		Make("Main Camera", 0, 0, rig.transform).AddComponent<Camera>();
		CameraController cameraController = Set(rig.AddComponent<CameraController>(), "_target", heroObject.transform, "_movementSpeed", 5f,
			"_speedCurve", Curve(1, 2), "_screenShakeCurve", Curve(0, 1, -1, 1, -1, 0), "_screenShakeFalloff", Curve(1, 0));
		cameraController.enabled = false;

		Sprite("Bush", 3, -3, 1, true).AddComponent<Bush>();
		AddEnemy("Enemy", 0, 2, 2);

		Transform cages = Make("Cages").transform;
		// Set returns its target, so the guard's Enemy, with its patrol start randomised, is
		// handed straight to its cage.
		AddCage(cages, -4, 8, Set(AddEnemy("Guard", -4, 10, 1), "_randomStartPatrolPosition", true));
		AddCage(cages, 4, 14, AddEnemy("Watch", 4, 16, 0));

		Sprite("Goal", 0, 20, 1, true).AddComponent<Goal>();

		GameObject manager = Make("Game Manager");
		manager.AddComponent<AudioSource>();
		manager.AddComponent<AudioSource>();
		Transform counter = Make("Tokens").transform;
		// Three tokens, matching the hero's default cap of 3.
		for (int i = 0; i < 3; i++)
			Make("_filler", 0, 0, Make("Token", 0, 0, counter).AddComponent<AspectRatioFitter>().transform).AddComponent<Image>();
		Set(manager.AddComponent<GameManager>(), "_cameraController", cameraController, "_splashGameOver", Make("Game Over", active: false), "_splashVictory", Make("Victory", active: false),
			"_hero", hero, "_assassinationCounterWrapper", counter, "_cagesParent", cages,
			"_timeLabels", new[] { Make("Time").AddComponent<Text>() }, "_friendLabels", new[] { Make("Friends").AddComponent<Text>() });
	}

	private static Enemy AddEnemy (string name, float x, float y, float patrolWidth) {
		GameObject enemy = Sprite(name, x, y, 0.5f, false);
		Box(enemy, 3, true);
		return Set(enemy.AddComponent<Enemy>(), "_patrolWidth", patrolWidth, "_chaseCurve", Curve(1, 2, 3));
	}

	private static void AddCage (Transform parent, float x, float y, Enemy guard) {
		GameObject cage = Sprite("Cage", x, y, 1, false, parent);
		cage.tag = "Cage (Locked)";
		cage.AddComponent<Animator>();
		GameObject bar = Make("Bar", x, y + 1, cage.transform, false);
		GameObject circle = Make("Summoning Circle", x, y, cage.transform);
		circle.AddComponent<SpriteRenderer>();
		Set(cage.AddComponent<Cage>(), "_resourceBar", Set(bar.AddComponent<ResourceBar>(), "_image", bar.AddComponent<Image>()), "_enemy", guard, "_summoningCircle", circle);
	}

	private static GameObject Drop (string name) {
		GameObject drop = Make(name);
		drop.AddComponent<Rigidbody2D>();
		drop.AddComponent<SpriteRenderer>();
		Set(drop.AddComponent<Blood>(), "randomScale", new Vector2(0.5f, 1.5f));
		return drop;
	}

	/// <summary>
	/// The parent is set before the position, so x and y are world coordinates even under a parent.
	/// </summary>
	private static GameObject Make (string name, float x = 0, float y = 0, Transform parent = null, bool active = true) {
		GameObject g = new GameObject(name);
		g.SetActive(active);
		g.transform.parent = parent;
		g.transform.position = new Vector3(x, y);
		return g;
	}

	private static GameObject Sprite (string name, float x, float y, float size, bool isTrigger, Transform parent = null) {
		GameObject g = Make(name, x, y, parent);
		g.AddComponent<SpriteRenderer>();
		Box(g, size, isTrigger);
		return g;
	}

	private static void Box (GameObject g, float size, bool isTrigger) {
		BoxCollider2D box = g.AddComponent<BoxCollider2D>();
		box.size = new Vector2(size, size);
		box.isTrigger = isTrigger;
	}

	private static AnimationCurve Curve (params float[] values) => new AnimationCurve(values.Select((v, i) => new Keyframe(i, v)).ToArray());

	/* sets the serialized fields, as the scene's loader does */
	public static T Set<T> (T target, params object[] fields) {
		// Takes name, value pairs; GetField finds only non-public instance fields of the runtime
		// type, so a public or misspelled name gives null and a NullReferenceException, and each
		// value must match its field's type, hence 5f rather than 5.
		for (int i = 0; i < fields.Length; i += 2)
			target.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
		return target;
	}
}
