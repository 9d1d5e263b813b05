/*
 * Drives practice mode (level 2) through the shared level loader. Each test loads the level, runs
 * it for a set time, throws balls with Levels.Aim and Levels.Throw, then reads the score, bonus
 * and clock texts off GameStatusPractice.instance. Hit is the common throw step: it aims at a
 * point offset along x from the live target, throws, then waits until the ball is gone and the
 * next target stands. Clock turns the "m:ss" time text into seconds so it can be compared with
 * elapsed real time.
 */
using System;
using System.Collections.Generic;
using TemplateValsanix;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Practice mode (level 2): targets, bullseyes, bonus can, clock, aim line, swipe area.
public class PracticeTests : GameTest
{
	static GameStatusPractice G { get { return GameStatusPractice.instance; } }

	static Transform Target()
	{
		Tarcza t = Object.FindObjectOfType<Tarcza>();
		// Uses the root of the target's hierarchy, so positions are those of the whole target
		// object; null while no target exists yet, as right after loading.
		return t != null ? t.transform.root : null;
	}

	// Throws at the live target's ring (0 bullseye, 1 zone 2, 2 zone 3, 3 board, 4 wide of it)
	// and waits for the ball to be lost and the next target to stand.
	static void Hit(int ring)
	{
		Transform t = Target();
		// The offset is picked by ring: ring 2 aims 0.92 units right of the target root. A ring
		// outside 0 to 4 throws IndexOutOfRangeException.
		Vector3 at = t.position + new Vector3(new[] { 0f, 0.6f, 0.92f, 1.3f, 3f }[ring], 0f, 0f);
		Levels.Throw(Levels.Aim(new Bounds(at, new Vector3(0.1f, 0.1f, 0.3f)), Vector3.zero, t));
		// The 600-frame cap keeps a ball that never leaves the scene from hanging the test; the
		// loop ends as soon as no Ball is found.
		for (int i = 0; i < 600 && Object.FindObjectOfType<Ball>() != null; i++) Levels.Step();
		Levels.Run(0.6f);
	}

	// The launcher's point on the screen: on the swipe area, in the bottom fifth.
	static Vector3 Pad { get { return Camera.main.WorldToScreenPoint(Levels.Launcher); } }

	static int Clock() { return Clock(G.TimeText); }

	[Fact]
	public void PracticeTargetsScoreBullseyesWithRisingBonusAndTakeTheirPlace()
	{
		Load(2, 0.9f);
		Assert.Null(Target());
		Levels.Run(0.2f);
		Assert.NotNull(Target());
		// The clock runs from the end of the fade-in (20 frames).
		float start = Time.realtimeSinceStartup - 1.1f + 20 * Levels.Frame;
		int points = 0, bonus = 1, hits = 0;
		foreach (int next in new[] { 2, 4, 6, 8 })
		{
			Hit(0);
			// Each bullseye scores 5 times the bonus in force before it, so the totals run 5, 15,
			// 35, 65 while the shown bonus runs 2, 4, 6, 8.
			points += 5 * bonus;
			bonus = next;
			hits++;
			Assert.Equal(points.ToString(), G.PointsText.text);
			Assert.Equal(next.ToString(), G.BonusText.text);
			// Each bullseye adds one second, so the clock should read 60 plus hits minus the
			// seconds since the fade-in ended; the range allows for the whole-second text.
			Assert.InRange(Clock() - (60 + hits - (Time.realtimeSinceStartup - start)), -0.1f, 1.1f);
			Vector3 p = Target().position;
			// After the second, third and fourth hit the new target stands left of centre, right
			// of centre, then back at the prefab's own position.
			if (next == 4) Assert.InRange(p.x, -5f, 0f);
			if (next == 6) Assert.InRange(p.x, 0f, 5f);
			if (next == 8) Assert.Equal(G.TargetPrefab.transform.position, p);
		}
		NoErrors();
	}

	[Fact]
	public void PracticeOuterZonesMissesAndLostBallsResetTheBonus()
	{
		Load(2, 1.2f);
		int points = 0;
		// Zone 2 and 3 score 2 and 1 times the bonus they end; the board and a wide ball score 0.
		for (int ring = 1; ring <= 4; ring++)
		{
			Hit(0);
			Assert.Equal("2", G.BonusText.text);
			Hit(ring);
			// Trace with bonus 2: ring 1 adds 5 plus 2*2, ring 2 adds 5 plus 2, rings 3 and 4 add
			// only the opening bullseye's 5, giving 9, 16, 21, 26.
			points += 5 + 2 * Mathf.Max(3 - ring, 0);
			Assert.Equal(points.ToString(), G.PointsText.text);
			// A reset bonus shows as empty text, not as "1".
			Assert.Equal("", G.BonusText.text);
		}
		NoErrors();
	}

	[Fact]
	public void PracticeBullseyesInARowAndInAllAwardAchievementsAndAreSavedAtClose()
	{
		GameCenterBinding.authenticateLocalPlayer();
		// 90 stored bullseyes plus the ten thrown here reach the 100 read back after the level
		// changes.
		SecurePrefs.SetInt("HitBullseye", 90);
		Load(2, 1.2f);
		for (int i = 1; i <= 10; i++)
		{
			Hit(0);
			// Both achievements are checked after every hit, so each must appear exactly at the
			// fifth or tenth bullseye in a row.
			Assert.Equal(i >= 5, Achieved().ContainsKey("CK2_M00"));
			Assert.Equal(i >= 10, Achieved().ContainsKey("CK2_H01"));
		}
		Assert.Equal(100f, Achieved()["CK2_M03"]);
		Assert.False(Achieved().ContainsKey("CK2_H02"));
		// Loading another level closes practice mode, which is when the bullseye count is saved
		// and the further achievement is reported.
		Load(1);
		Assert.Equal(100, SecurePrefs.GetInt("HitBullseye", 0));
		Assert.Equal(20f, Achieved()["CK2_H02"]);
		NoErrors();
	}

	[Fact]
	public void PracticeAWideBallBreaksTheBullseyeRow()
	{
		GameCenterBinding.authenticateLocalPlayer();
		Load(2, 1.2f);
		// The wide ball comes after four bullseyes, so the row never reaches five.
		foreach (int ring in new[] { 0, 0, 0, 0, 4, 0 }) Hit(ring);
		Assert.False(Achieved().ContainsKey("CK2_M00"));
		NoErrors();
	}

	[Fact]
	public void PracticeBonusCanEveryThirtySecondsAddsTenSeconds()
	{
		// Running 29.5 s and then 1 s brackets the 30-second mark at which the can appears.
		Load(2, 29.5f);
		Assert.Null(Object.FindObjectOfType<Bonus>());
		Levels.Run(1f);
		Bonus can = Object.FindObjectOfType<Bonus>();
		Assert.NotNull(can);
		Levels.Plan p = Levels.Aim(can.gameObject);
		// Re-aims every frame until the planned path hits the moving can.
		while (!p.Hits) { Levels.Step(); p = Levels.Aim(can.gameObject); }
		int before = Clock();
		float t = Time.realtimeSinceStartup;
		Levels.Throw(p);
		Levels.Run(0.5f);
		// Adding back the real seconds that passed during the throw isolates the can's gain of
		// about ten seconds.
		Assert.InRange(Clock() - before + (Time.realtimeSinceStartup - t), 9f, 11.1f);
		NoErrors();
	}

	[Fact]
	public void PracticeClockTicksEndsTheGameReportsAndMarksANewRecord()
	{
		GameCenterBinding.authenticateLocalPlayer();
		// A stored best of 3 and a 15-second clock let one bullseye of 5 points set a record
		// before the clock runs out quickly.
		SecurePrefs.SetInt("HighScorePractice", 3);
		Application.LoadLevel(2);
		G.GameTime = 15;
		Levels.Run(1.2f);
		Assert.False(G.NewRecord.activeSelf);
		Hit(0);
		Assert.True(G.NewRecord.activeSelf);
		// Steps frame by frame until the clock text reads 0, checking the tick sound on each
		// change.
		PlayClockOut(Clock, G.audio);
		Levels.Run(0.5f);
		Assert.NotNull(Object.FindObjectOfType<GameOver>());
		Assert.Equal(5, SecurePrefs.GetInt("HighScorePractice", 0));
		Assert.Equal(5, Board("CK2_TargetMode"));
		NoErrors();
	}

	[Fact]
	public void PracticeAimLineFollowsTheDragFadesInWithLengthAndOutAfterTheThrow()
	{
		Load(2);
		// linia is the LineRenderer whose enabled state, end colour and positions are checked.
		LineRenderer line = Object.FindObjectOfType<Strzalka>().linia;
		Input.MouseDown(Pad);
		Levels.Step();
		Assert.True(line.enabled);
		float alpha = -1f;
		// Drags upward in 100-pixel steps; the end alpha must never drop and reaches 1 by y 650.
		for (int y = 150; y <= 650; y += 100)
		{
			Input.MouseMove(new Vector3(Pad.x, y, 0f));
			Levels.Step();
			Assert.True(line.endColor.a >= alpha);
			alpha = line.endColor.a;
		}
		Assert.Equal(1f, alpha);
		Vector3 end = line.positions[1];
		Input.MouseMove(new Vector3(700f, 650f, 0f));
		Levels.Step();
		Assert.True(line.positions[1].x > end.x);
		Input.MouseUp(new Vector3(700f, 650f, 0f));
		// One second after release the line is still drawn but fading; 0.6 s later it is disabled.
		Levels.Run(1f);
		Assert.True(line.enabled && line.endColor.a < 0.6f);
		Levels.Run(0.6f);
		Assert.False(line.enabled);
		NoErrors();
	}

	[Fact]
	public void PracticePressAboveTheBottomFifthOrReleaseInItThrowsNothing()
	{
		Load(2, 1.5f);
		Vector2 pad = Pad;
		// One press starts above the bottom fifth and the other is released inside it, so neither
		// throws a ball.
		Levels.Swipe(new Vector2(pad.x, 200f), new Vector2(pad.x, 600f));
		Levels.Swipe(pad, new Vector2(pad.x, 150f));
		Levels.Run(0.5f);
		Assert.Null(Object.FindObjectOfType<Ball>());
		// Only a press on the pad released well above it throws, and the ball exists at once after
		// the swipe.
		Levels.Swipe(pad, new Vector2(pad.x, 600f));
		Assert.NotNull(Object.FindObjectOfType<Ball>());
		NoErrors();
	}
}
