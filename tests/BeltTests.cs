// Belt mode (GameStatusTA): no level loads it, so each test builds its objects as a scene does
// (inactive, fields set, then woken together) and throws balls at them.
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Each test calls Mode, adds its own parts under the still inactive scene root, then calls Go,
/// which activates the root and runs half a second; each test ends with NoErrors.
/// </summary>
public class BeltTests : GameTest
{
	GameObject scene;
	GameStatusTA ta;
	/// <summary>
	/// Counts pickups, so each Bonus box sits 3 further right starting at x = 20 (20, 23, 26, ...)
	/// and stays apart from the others.
	/// </summary>
	int spot;

	static Vector3 V(float x, float y, float z = 0f) { return new Vector3(x, y, z); }

	/// <summary>
	/// A null parent falls back to the scene root, so the part becomes active with it on Go; the
	/// BoxCollider is what a thrown ball meets.
	/// </summary>
	GameObject Box(string name, GameObject parent, Vector3 pos, params Type[] c)
	{
		GameObject g = Levels.Obj(name, parent ?? scene, pos, c);
		g.AddComponent<BoxCollider>();
		return g;
	}

	TextMesh Text(string text)
	{
		TextMesh t = Levels.Obj("Text", scene, V(0f, 9f), typeof(TextMesh)).GetComponent<TextMesh>();
		t.text = text;
		return t;
	}

	// The mode with its HUD, camera and game-over screen; the test adds its parts, then Go().
	void Mode(int seconds)
	{
		scene = new GameObject("Scene");
		scene.SetActive(false);
		Levels.Obj("Main Camera", scene, V(0f, 0f, -10f), typeof(Camera)).tag = "MainCamera";
		Levels.Obj("CommonStatus", scene, Vector3.zero, typeof(CommonStatus), typeof(Achievements));
		ta = Levels.Obj("GameStatusTA", scene, Vector3.zero, typeof(AudioSource), typeof(GameStatusTA)).GetComponent<GameStatusTA>();
		ta.GameTime = seconds;
		// Restart is expected to load this level number.
		ta.LevelNo = 7;
		// Minutes and two-digit seconds: Mode(3) is expected to show "0:03" and, once time runs
		// out, "0:00".
		ta.TimeText = Text("{0}:{1:00}");
		ta.PointsText = Text("0");
		ta.HighScoreText = Text("{0}");
		ta.BonusText = Text("");
		ta.BonusZnaczek = Levels.Obj("BonusZnaczek", scene, V(5f, 8f), typeof(Animation));
		ta.NewRecord = Levels.Obj("NewRecord", scene, V(0f, 8f));
		ta.BallsBlocker = Levels.Obj("BallsBlocker", scene, V(-5f, 8f));
		Levels.Obj("Blocker", ta.BallsBlocker, V(-5f, 8f));
		ta.Fader = Levels.Obj("Fader", scene, V(0f, 0f, -9f), typeof(MeshRenderer));
		ta.ZegarPitch = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1.5f));
		GameObject g = Levels.Prefab("GameOver", V(0f, 0f, -5f), typeof(GameOver));
		GameOver over = g.GetComponent<GameOver>();
		over.Exit = Box("Exit", g, V(-1.5f, 0f, -5f));
		over.Restart = Box("Restart", g, V(1.5f, 0f, -5f));
		over.ChallengeFriends = Box("Challenge", Levels.Obj("Holder", g, V(0f, -1.5f, -5f)), V(0f, -1.5f, -5f));
		ta.GameOver = g;
	}

	void Go()
	{
		scene.SetActive(true);
		Levels.Run(0.5f);
	}

	GameObject Platform(float x, float speed)
	{
		GameObject p = Levels.Obj("Platforma", scene, V(x, 0f), typeof(Platforma));
		p.GetComponent<Platforma>().Predkosc = speed;
		return p;
	}

	// A ball thrown at a thing along z (from above its centre by "above"): it meets it within a few frames.
	static void Throw(GameObject at, float above = 0f)
	{
		// The ball starts 1.5 in front of the target and moves at 15 per second along z, so it
		// closes the gap in 1.5 / 15 = 0.1 s, the span run below.
		GameObject b = Levels.Obj("Ball", null, at.transform.position + V(0f, above, -1.5f), typeof(SphereCollider), typeof(Rigidbody));
		b.tag = "ball";
		b.GetComponent<SphereCollider>().radius = 0.2f;
		b.rigidbody.velocity = V(0f, 0f, 15f);
		Levels.Run(0.1f);
	}

	void Pickup(string flag)
	{
		GameObject b = Box("Bonus" + flag, null, V(20f + 3f * spot++, 0f), typeof(Bonus));
		// Sets the public field named by flag to true; a name that Bonus lacks makes GetField
		// return null, and SetValue then throws.
		typeof(Bonus).GetField(flag).SetValue(b.GetComponent<Bonus>(), true);
		Throw(b);
	}

	int Clock() { return Clock(ta.TimeText); }

	static float Speed(GameObject p)
	{
		float x = p.transform.position.x, t = Time.time;
		Levels.Run(0.2f);
		// Mean x speed over the run, divided by the change in Time.time; a body that stays put
		// gives 0.
		return (p.transform.position.x - x) / (Time.time - t);
	}

	GameObject Trigger(bool normalMode)
	{
		GameObject t = Box("BulletTime", null, Vector3.zero, typeof(BulletTime));
		t.collider.isTrigger = true;
		BulletTime bt = t.GetComponent<BulletTime>();
		bt.NormalMode = normalMode;
		// The curve is 1 at 0, holds 0.25 from 0.5 to 1.5, and is 1 again at 2, matching
		// CzasTrwania; the asserts expect Time.timeScale 1.8 × 0.25 = 0.45 while it sits at 0.25.
		bt.TheTime = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 0.25f), new Keyframe(1.5f, 0.25f), new Keyframe(2f, 1f));
		bt.CzasTrwania = 2f;
		return t;
	}

	[Fact]
	public void BeltPlatformsCarryCansAndLeavePastTheEnd()
	{
		Mode(60);
		GameObject p = Platform(-12f, -2f);
		GameObject can = Box("Can", p, V(-12f, 0.5f), typeof(Rigidbody), typeof(Puszka));
		Go();
		Assert.Equal(-2f, Speed(p), 2);
		while (p.transform.position.x >= -15f) Levels.Step();
		// By now the platform has passed x = -15; the can is only thrown now, and 2.4 s later it
		// must lie below y = -15 with no points scored while the platform still exists.
		float passed = Time.time;
		Throw(can);
		while (Time.time < passed + 2.4f) Levels.Step();
		Assert.True(p && can.transform.position.y < -15f);
		Assert.Equal("0", ta.PointsText.text);
		Levels.Run(0.2f);
		Assert.False(p);
		NoErrors();
	}

	[Fact]
	public void BeltConveyorMovesBodiesUntilGameOver()
	{
		Mode(2);
		GameObject belt = Box("Tasma", null, Vector3.zero, typeof(Tasma2));
		// A 30-wide trigger centred on the origin covers both the body at 0 and Held at 5.
		belt.collider.isTrigger = true;
		((BoxCollider)belt.collider).size = V(30f, 1f, 1f);
		GameObject body = Box("Body", null, Vector3.zero, typeof(Rigidbody));
		GameObject held = Levels.Obj("Held", scene, V(5f, 0f), typeof(Rigidbody));
		Box("Part", held, V(6f, 0f)); // its collider sits on a child, 1 to the right
		Physics.gravity = Vector3.zero; // the body stays on the belt
		Go();
		Assert.Equal(2f, Speed(body), 1);
		Assert.Equal(2f, Speed(held), 1);
		// 2.5 s outlasts the 2-second clock; afterwards the Tasma2 component is expected gone and
		// the body stopped.
		Levels.Run(2.5f);
		Assert.Null(belt.GetComponent<Tasma2>());
		Assert.Equal(0f, Speed(body));
		NoErrors();
	}

	[Fact]
	public void BeltConveyorCanHitByABallIsKnockedOffAndScores()
	{
		Mode(60);
		Box("Floor", null, V(0f, -0.5f)).GetComponent<BoxCollider>().size = V(30f, 1f, 1f);
		GameObject belt = Box("Tasma", null, V(0f, 0.5f), typeof(Tasma2));
		belt.collider.isTrigger = true;
		((BoxCollider)belt.collider).size = V(30f, 1f, 1f);
		GameObject can = Box("Can", null, V(0f, 0.5f), typeof(Rigidbody), typeof(Puszka));
		Go();
		Throw(can);
		// Right after the hit, the can must be moving away along z faster than 5.
		Assert.True(can.rigidbody.velocity.z > 5f);
		Levels.Run(2.5f);
		Assert.Equal("1", ta.PointsText.text);
		NoErrors();
	}

	[Fact]
	public void BeltCansScoreTimesBonusUntilTheClockEndsAndExitLeaves()
	{
		Mode(3);
		GameObject can = Box("Can", null, V(0f, 0.5f), typeof(Rigidbody), typeof(Puszka));
		// 3 points times the Bonus2x pickup gives the "6" asserted below.
		can.GetComponent<Puszka>().Points = 3;
		Go();
		Assert.Equal("0:03", ta.TimeText.text);
		Pickup("Bonus2x");
		Throw(can);
		Levels.Run(1.2f);
		Assert.Equal("6", ta.PointsText.text);
		Levels.Run(2f);
		Assert.Equal("0:00", ta.TimeText.text);
		// Exit is expected to load level 1.
		Assert.True(Levels.Tap(Object.FindObjectOfType<GameOver>().Exit));
		Levels.Run(0.5f);
		Assert.Equal(1, Application.loadedLevel);
		NoErrors();
	}

	[Fact]
	public void BeltRestartOnGameOverReloadsTheMode()
	{
		Mode(1);
		Go();
		Levels.Run(1.5f);
		Assert.True(Levels.Tap(Object.FindObjectOfType<GameOver>().Restart));
		Levels.Run(0.5f);
		// Restart is expected to load LevelNo 7 and leave no GameStatusTA.instance behind.
		Assert.Equal(7, Application.loadedLevel);
		Assert.Null(GameStatusTA.instance);
		NoErrors();
	}

	[Fact]
	public void BeltPickupsChangeClockBonusBeltsAndTime()
	{
		Mode(60);
		GameObject p = Platform(10f, -1f);
		Go();
		int c = Clock();
		Pickup("Plus5");
		// Plus5 adds 5, but a second may tick while the pickup flies, hence 4 to 5; Minus5 then
		// brings the clock back to c or c - 1.
		Assert.InRange(Clock() - c, 4, 5);
		Pickup("Minus5");
		Assert.InRange(c - Clock(), 0, 1);
		Pickup("Bonus2x");
		Assert.Equal("2", ta.BonusText.text);
		Pickup("Bonus4x");
		// Multipliers compound: 2 after Bonus2x, then 2 × 4 = 8 after Bonus4x.
		Assert.Equal("8", ta.BonusText.text);
		Pickup("TimeSlow");
		// The platform set to -1 is expected to move at -0.5 after TimeSlow and at -2 after two
		// TimeFast.
		Assert.Equal(-0.5f, Speed(p), 2);
		Pickup("TimeFast");
		Pickup("TimeFast");
		Assert.Equal(-2f, Speed(p), 2);
		Pickup("Matrix");
		Levels.Run(1f);
		// Matrix is expected to bring the scale to 0.45 within a second and back to 1.8 after 4.5
		// s more.
		Assert.Equal(0.45f, Time.timeScale, 2);
		Levels.Run(4.5f);
		Assert.Equal(1.8f, Time.timeScale);
		Pickup("InstantEnd");
		Assert.NotNull(Object.FindObjectOfType<GameOver>());
		NoErrors();
	}

	[Fact]
	public void BeltBulletTimeRunsItsCurveForItsRealSeconds()
	{
		Mode(60);
		GameObject t = Trigger(false);
		Go();
		float start = Time.realtimeSinceStartup;
		Throw(t);
		Levels.Run(0.9f);
		Assert.Equal(1.8f * 0.25f, Time.timeScale, 2);
		// Steps until the trigger object is gone, at most 600 steps; the real time since the throw
		// must then be close to the curve's 2 seconds.
		for (int i = 0; t && i < 600; i++) Levels.Step();
		Assert.InRange(Time.realtimeSinceStartup - start, 1.95f, 2.2f);
		Assert.Equal(1.8f, Time.timeScale);
		NoErrors();
	}

	// The next Random.value above 0.8 (one time in five) or not.
	static void Draw(bool high)
	{
		// Tries seeds 1, 2, ... until the first Random.value after seeding lands on the side that
		// high asks for, then seeds again so the game's next draw repeats that value.
		for (int s = 1; ; s++)
		{
			Random.InitState(s);
			if (Random.value > 0.8f == high) { Random.InitState(s); return; }
		}
	}

	[Fact]
	public void BeltBulletTimeInNormalModeNeedsTheDrawAndTheBallBelowIt()
	{
		Mode(60);
		GameObject t = Trigger(true);
		Go();
		Draw(false);
		Throw(t);
		Levels.Run(0.5f);
		// A high draw with the ball 0.4 above centre still leaves the scale at 1.8; only a high
		// draw with a centred ball gives 2 × 0.25 = 0.5.
		Draw(true);
		Throw(t, 0.4f);
		Levels.Run(0.5f);
		Assert.Equal(1.8f, Time.timeScale);
		Draw(true);
		Throw(t);
		Levels.Run(0.5f);
		Assert.Equal(2f * 0.25f, Time.timeScale, 2);
		NoErrors();
	}

	[Fact]
	public void BeltBulletTimeWaitsWhileTheGameIsBlocked()
	{
		Mode(1);
		GameObject t = Trigger(false);
		Go();
		Levels.Run(1.5f);
		// The 1-second clock has run out by now, so the trigger is expected to survive 3 s more
		// and leave the scale at 1.8.
		Throw(t);
		Levels.Run(3f);
		Assert.True(t);
		Assert.Equal(1.8f, Time.timeScale);
		NoErrors();
	}
}
