/*
 * Drives the whole game through Level and the stub engine, one frame of 1/60 s per Run step with
 * the given keys held, and checks the status line and objects. Each test begins with Level.Load,
 * which destroys every live object and rebuilds the level. The engine's statics (clock, touching
 * pairs, Camera.main, quit flag, console output) outlive a reload, so the tests must not run in
 * parallel. Play also presses F1 for one frame to start the game.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/* one class, so that the tests of the static engine run one at a time */
public class GameTests {

	[Fact]
	public void TitleScreenWaitsUntilF1StartsTheClock () {
		Level.Load();
		Run(30);
		Assert.True(GameManager.Instance.GetComponents<AudioSource>()[1].isPlaying);
		Assert.StartsWith("time  friends", Level.Show());
		Assert.False(Hero.Instance.enabled);
		Run(1, KeyCode.F1);
		Run(89);
		// The F1 frame plus 89 more give 90 frames, 1.5 seconds on the clock.
		Assert.Matches("^time 00:01:[45][0-9] friends 0/2 ", Level.Show());
		Assert.True(Hero.Instance.enabled && Camera().enabled);
	}

	[Fact]
	public void ArrowsMoveTheHeroTwiceAsFastWhileBoosted () {
		Play();
		Run(60, KeyCode.RightArrow);
		// The hero counts the boost down even while idle, so the 545 idle frames outlast it and
		// the 60 left frames exactly undo the 60 right ones; the 4 units of descent from y -3 come
		// from the boosted second.
		Hero.Instance.GiveSpeedBoost(GameManager.SPEED_BOOST_BONUS);
		Run(60, KeyCode.DownArrow);
		Run(545);
		Run(60, KeyCode.LeftArrow);
		Assert.Equal(0, Hero.Instance.transform.position.x, 3);
		Assert.Equal(-7, Hero.Instance.transform.position.y, 3);
	}

	[Fact]
	public void BushHidesTheHeroAndTurnsHalfTransparent () {
		Play();
		SpriteRenderer bush = GameObject.Find("Bush").GetComponent<SpriteRenderer>();
		// The bush sits at (3, -3), on the hero's starting row, so moving right walks into it and
		// then out again.
		Run(90, KeyCode.RightArrow);
		Assert.True(Hero.Instance.IsHidden() && bush.color.a == 0.5f);
		Run(60, KeyCode.RightArrow);
		Assert.False(Hero.Instance.IsHidden() || bush.color.a != 1);
	}

	[Fact]
	public void EnemyPatrolsAcrossItsWidthFacingTheWayItWalks () {
		Level.Load();
		Transform enemy = GameObject.Find("Enemy").transform;
		// Samples x over 120 frames: a patrol of width 2 around x 0 should span -2 to 2 while y
		// stays at 2.
		float[] xs = Enumerable.Range(0, 120).Select(i => { Run(1); return enemy.position.x; }).ToArray();
		Assert.Equal((-2, 2, 2f), (MathF.Round(xs.Min(), 1), MathF.Round(xs.Max(), 1), enemy.position.y));
		Run(30);
		Assert.Equal(-1, enemy.localScale.x);
		Run(60);
		Assert.Equal(1, enemy.localScale.x);
		Level.Set(enemy.GetComponent<Enemy>(), "_movementSpeed", 2f);
		Run(15);
		Assert.Equal(-2, enemy.position.x, 1);
	}

	[Fact]
	public void EnemyChasesASeenHeroUntilHeHidesOrLeavesButNeverWithoutAPatrol () {
		Play();
		Transform enemy = GameObject.Find("Enemy").transform;
		Run(100, KeyCode.UpArrow);
		Run(20);
		Assert.True(enemy.GetComponent<SpriteRenderer>().color == Color.red && enemy.position.y < 1.9f);
		Hero.Instance.SetHidden(true);
		Run(120);
		Assert.Equal((Color.white, 2f), (enemy.GetComponent<SpriteRenderer>().color, MathF.Round(enemy.position.y, 3)));

		Transform watch = GameObject.Find("Watch").transform;
		Hero.Instance.SetHidden(false);
		// The Watch has patrol width 0, so it turns red beside the hero but stays at (4, 16).
		Put(5, 16);
		Run(60);
		Assert.Equal((Color.red, new Vector3(4, 16)), (watch.GetComponent<SpriteRenderer>().color, watch.position));
		// Far away, it loses the hero within one frame.
		Put(6, -3);
		Run(1);
		Assert.Equal(Color.white, watch.GetComponent<SpriteRenderer>().color);
	}

	[Fact]
	public void EnemyTouchingAHeroWithoutATokenEndsTheGame () {
		Play();
		Run(150, KeyCode.UpArrow);
		AssertClockStoppedUnder("GAME OVER");
	}

	[Fact]
	public void TouchingAnEnemyWithATokenSpendsItAndKillsTheEnemy () {
		Play();
		Enemy enemy = GameObject.Find("Enemy").GetComponent<Enemy>();
		Run(240);
		// 240 frames give 240/180 = 1.33 tokens, shown per token as 1.00, 0.33 and 0.00.
		Assert.Contains("tokens 1.00 0.33 0.00 ", Level.Show());
		Run(150, KeyCode.UpArrow);
		Assert.True(enemy == null);
		// After 390 frames in all, 390/180 tokens minus the one spent on the kill remain, about
		// 1.17.
		Assert.Equal(390 / 180f - 1, Hero.Instance.GetAssassinationTokens(), 3);
		Run(600);
		// Six hundred more frames fill all three, which is the cap.
		Assert.Contains("tokens 1.00 1.00 1.00 ", Level.Show());
	}

	[Fact]
	public void KilledEnemyBurstsIntoBloodThatFliesFallsAndStops () {
		Level.Load();
		Enemy enemy = GameObject.Find("Enemy").GetComponent<Enemy>();
		enemy.Kill();
		Run(10);
		Blood[] drops = Object.FindObjectsOfType<Blood>();
		Assert.True(enemy == null);
		Assert.InRange(drops.Length, 10, 19);
		Assert.All(drops, d => Assert.True(d.transform.position.y > 2 && d.transform.localScale.x is >= 0.5f and <= 1.5f));
		Run(120);
		Assert.All(drops, d => Assert.True(!d.GetComponent<Rigidbody2D>() && d.transform.position.y is > 1.3f and < 2));
	}

	[Fact]
	public void CageInViewHoldsItsRitualAndSacrificesTheFriend () {
		Cage cage = PlayBesideTheGuardedCage();
		Image bar = cage.GetComponentsInChildren<Image>()[0];
		Assert.True(bar.gameObject.activeSelf);
		Assert.InRange(cage.GetRitualDuration(), 3.5f, 4.9f);
		// The bar's fill is the ritual time left divided by the full CAGE_RITUAL_DURATION.
		Assert.Equal(cage.GetRitualDuration() / GameManager.CAGE_RITUAL_DURATION, bar.fillAmount, 3);
		Run(300);
		Assert.True(cage.GetComponent<Animator>().GetBool("isRitualDone"));
		Assert.False(bar.gameObject.activeSelf || Circle(cage).activeSelf);
		Assert.Equal("Untagged", cage.gameObject.tag);
		Assert.InRange(Object.FindObjectsOfType<Blood>().Length, 20, 59);
	}

	[Fact]
	public void KillingTheGuardFreesTheCageAndStopsItsRitual () {
		Cage cage = PlayBesideTheGuardedCage();
		GameObject.Find("Guard").GetComponent<Enemy>().Kill();
		Run(1);
		float left = cage.GetRitualDuration();
		Run(60);
		Assert.Equal((left, "Cage (Free)"), (cage.GetRitualDuration(), cage.gameObject.tag));
		Assert.False(cage.GetComponentsInChildren<ResourceBar>()[0].gameObject.activeSelf || Circle(cage).activeSelf);
	}

	[Fact]
	public void SecondHitBreaksTheCageFreesTheSheepAndBoostsTheHero () {
		Play();
		// Index 1 is the Watch's cage at (4, 14), in creation order; the hero is put just below
		// it.
		Cage cage = Object.FindObjectsOfType<Cage>()[1];
		Put(4, 12.5f);
		Run(30, KeyCode.UpArrow);
		Run(30, KeyCode.DownArrow);
		Assert.Equal(0, Metal());
		// The first bump drops no Metal; after 360 idle frames the next drops 5 to 9 pieces, and
		// the one after that breaks the cage.
		Run(360);
		Run(30, KeyCode.UpArrow);
		Assert.InRange(Metal(), 5, 9);
		Run(30, KeyCode.DownArrow);
		Run(30, KeyCode.UpArrow);
		Assert.True(cage == null);
		Assert.Contains("friends 1/2 ", Level.Show());
		Assert.Equal(new Vector3(4, 14), GameObject.Find("Sheep").transform.position);
		Run(30, KeyCode.RightArrow);
		// Thirty frames right carry the boosted hero from x 4 to x 6.
		Assert.Equal(6, Hero.Instance.transform.position.x, 3);
	}

	[Fact]
	public void ReachingTheGoalWinsAndStopsTheClock () {
		Play();
		Put(0, 18.5f);
		Run(30, KeyCode.UpArrow);
		AssertClockStoppedUnder("VICTORY");
	}

	[Fact]
	public void F2ReloadsALevelInPlayAndEscapeQuits () {
		Level.Load();
		GameManager first = GameManager.Instance;
		Run(1, KeyCode.F2);
		Assert.Same(first, GameManager.Instance);
		Run(1, KeyCode.F1);
		Run(1, KeyCode.F2);
		Run(1);
		Assert.True(first == null && !Hero.Instance.enabled);
		Assert.StartsWith("time  friends", Level.Show());
		Run(1, KeyCode.Escape);
		Assert.True(Application.quit);
		// Application.quit is static, so it is reset for later tests.
		Application.quit = false;
	}

	[Fact]
	public void CameraFollowsTheHeroHeightShakesAndZooms () {
		Play();
		CameraController camera = Camera();
		Transform view = UnityEngine.Camera.main.transform;
		Run(60, KeyCode.RightArrow);
		Run(60, KeyCode.UpArrow);
		Run(60);
		Assert.Equal((0, -1), (camera.transform.position.x, MathF.Round(camera.transform.position.y, 3)));
		// The stub screen is 1280 by 720, so the expected width is the height times 1280/720.
		Assert.Equal(new Vector2(10 * 1280 / 720f, 10), camera.GetComponent<BoxCollider2D>().size);
		camera.ScreenShake();
		Run(6);
		Assert.NotEqual(0, view.localPosition.y);
		Run(60);
		Assert.Equal(new Vector3(0, 0, -10), view.localPosition);
		camera.SetZoom(3);
		Run(1);
		Assert.Equal(new Vector2(6 * 1280 / 720f, 6), camera.GetComponent<BoxCollider2D>().size);

		GameObject lost = new GameObject("Lost");
		lost.AddComponent<CameraController>();
		Assert.Contains("No target assigned", Warnings());
		// A controller with no target warns and deactivates its object within the next frame.
		Assert.False(lost.activeSelf);
	}

	[Fact]
	public void LowerSpritesAreDrawnInFront () {
		Level.Load();
		Run(1);
		Assert.Equal(300, Hero.Instance.GetComponent<SpriteRenderer>().sortingOrder);
		DepthSorter bare = new GameObject("Bare").AddComponent<DepthSorter>();
		Assert.Contains("No sprite renderer found", Warnings());
		Assert.False(bare.enabled);
	}

	private static void Play () {
		Level.Load();
		Run(1, KeyCode.F1);
	}

	private static Cage PlayBesideTheGuardedCage () {
		Play();
		Put(6, 4);
		Run(60);
		return Object.FindObjectsOfType<Cage>()[0];
	}

	/// <summary>
	/// Every frame gets the same held keys, so a key counts as pressed down only in the first of
	/// them.
	/// </summary>
	private static void Run (int frames, params KeyCode[] keys) {
		for (int i = 0; i < frames; i++)
			Application.Frame(keys);
	}

	private static void Put (float x, float y) => Hero.Instance.transform.position = new Vector3(x, y);

	/// <summary>
	/// Reads the clock word, checks that the splash ends the line, then requires the clock to be
	/// unchanged after 60 more frames.
	/// </summary>
	private static void AssertClockStoppedUnder (string splash) {
		string clock = Level.Show().Split(' ')[1];
		Assert.EndsWith(splash, Level.Show());
		Run(60);
		Assert.Equal(clock, Level.Show().Split(' ')[1]);
	}

	private static CameraController Camera () => Object.FindObjectsOfType<CameraController>()[0];

	private static GameObject Circle (Cage cage) => cage.transform.FindChild("Summoning Circle").gameObject;

	private static int Metal () => Object.FindObjectsOfType<Blood>().Count(b => b.gameObject.name == "Metal");

	/// <summary>
	/// Debug.LogWarning in the stub writes to the console, so redirecting Console.Out and running
	/// one frame captures that frame's warnings; the redirection stays in place afterwards.
	/// </summary>
	private static string Warnings () {
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		Run(1);
		return log.ToString();
	}
}
