using System;
using System.Collections.Generic;
using TemplateValsanix;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Ninja mode (level 4): cannons, hits and multiplier, bonus cans, clock.
public class NinjaTests : GameTest
{
	static GameStatusNinja G { get { return GameStatusNinja.instance; } }

	// A can fired: the cannon it left (found by its place), its name, when (real seconds).
	struct Shot { public int Cannon; public string Name; public float At; public bool Bonus; }

	static readonly HashSet<int> seen = new HashSet<int>();

	// Steps, noting each can as it leaves its cannon (it stands at the cannon the frame it is made).
	static List<Shot> Watch(float seconds)
	{
		List<Shot> shots = new List<Shot>();
		for (int f = Mathf.RoundToInt(seconds / Levels.Frame); f > 0; f--)
		{
			Levels.Step();
			foreach (Puszka p in Object.FindObjectsOfType<Puszka>())
			{
				if (!seen.Add(p.GetInstanceID())) continue;
				int c = Array.FindIndex(G.Armaty, a => a.transform.position == p.transform.position);
				if (c >= 0) shots.Add(new Shot { Cannon = c, Name = p.name, At = Time.realtimeSinceStartup, Bonus = p.GetComponent<Bonus>() != null });
			}
		}
		return shots;
	}

	static int Clock() { return Clock(G.TimeText); }

	// Seconds shown plus real seconds gone: steady while the clock runs, moved by what adds time.
	static float Drift() { return Clock() + Time.realtimeSinceStartup; }

	// Hangs a copy of a can in the air before the player, where no fired can passes, once the last
	// ball is gone, and hits it.
	static void Hit(GameObject prefab)
	{
		while (Object.FindObjectOfType<Ball>() != null) Watch(Levels.Frame);
		GameObject c = (GameObject)Object.Instantiate(prefab);
		c.transform.position = new Vector3(0f, 1.5f, -3f);
		Levels.Step();
		Levels.ThrowAt(c);
		for (int i = 0, p = G.Points; i < 60 && G.Points == p; i++) Watch(Levels.Frame);
	}

	public NinjaTests() { seen.Clear(); }

	[Fact]
	public void NinjaCannonsFireAtRandomIntervalsNeverTwiceRunningNorFromACoveredOne()
	{
		Load(4);
		// Something high over the middle cannon covers it.
		GameObject cover = new GameObject("Cover");
		cover.AddComponent<BoxCollider>();
		cover.transform.position = new Vector3(G.Armaty[2].transform.position.x, 8f, 0f);
		List<Shot> shots = Watch(30f);
		Assert.InRange(shots.Count, 18, 38);
		Assert.Contains(shots, s => s.Bonus);
		Assert.True(shots.FindAll(s => s.Name == "CanZwykly(Clone)").Count > shots.Count / 2);
		for (int i = 0; i < shots.Count; i++)
		{
			Assert.NotEqual(2, shots[i].Cannon);
			if (i == 0) continue;
			Assert.NotEqual(shots[i - 1].Cannon, shots[i].Cannon);
			Assert.InRange(shots[i].At - shots[i - 1].At, G.MinStrzalTimer - 0.02f, G.MaxStrzalTimer + 0.02f);
		}
		NoErrors();
	}

	[Fact]
	public void NinjaHitsScoreTimesTheMultiplierAddASecondAndAPlainCanFallingUnhitResetsIt()
	{
		Load(4);
		float drift = Drift();
		for (int hits = 0; hits < 2;)
		{
			Levels.Step();
			Puszka can = Array.Find(Object.FindObjectsOfType<Puszka>(), p => p.GetComponent<Bonus>() == null && !p.was_hit
				&& p.transform.position.y > -4f && p.rigidbody.velocity.y > 0f && Levels.Aim(p.gameObject).Hits);
			if (can == null) continue;
			int points = G.Points, multi = G.BonusText.text == "" ? 1 : int.Parse(G.BonusText.text);
			Levels.ThrowAt(can.gameObject);
			for (int i = 0; i < 60 && G.Points == points; i++) Levels.Step();
			Assert.Equal((points + multi).ToString(), G.PointsText.text);
			Assert.Equal((multi + 1).ToString(), G.BonusText.text);
			Assert.True(G.BonusZnaczek.activeSelf);
			hits++;
		}
		Assert.InRange(Drift() - drift, 1f, 3f);
		for (int i = 0; i < 300 && G.BonusZnaczek.activeSelf; i++) Levels.Step();
		Assert.False(G.BonusZnaczek.activeSelf);
		Assert.Equal("", G.BonusText.text);
		NoErrors();
	}

	[Fact]
	public void NinjaMultiplierStopsAtEightAndThePaceQuickensTillAReset()
	{
		Load(4, 0.5f);
		for (int i = 0; i < 9; i++) G.CanHit(1);
		Assert.Equal("8", G.BonusText.text);
		Assert.Equal(44, G.Points);
		List<Shot> shots = Watch(1.8f);
		Assert.True(shots.Count >= 4);
		for (int i = 1; i < shots.Count; i++) Assert.InRange(shots[i].At - shots[i - 1].At, 0f, 0.12f);
		// A plain can falling unhit ends the multiplier and the quick pace.
		for (int i = 0; i < 600 && G.BonusZnaczek.activeSelf; i++) Watch(Levels.Frame);
		shots = Watch(4f);
		Assert.True(shots.Count > 2);
		for (int i = 2; i < shots.Count; i++) Assert.True(shots[i].At - shots[i - 1].At > G.MinStrzalTimer - 0.02f);
		NoErrors();
	}

	[Fact]
	public void NinjaBonusCansAddOrTakeTimeFireEveryCannonHastenSlowOrEndTheGame()
	{
		Load(4, 0.5f);
		GameObject[] bonus = G.BonusCans;
		float drift = Drift();
		Hit(bonus[0]);
		Assert.InRange(Drift() - drift, 5f, 7f);
		drift = Drift();
		Hit(bonus[1]);
		Assert.InRange(Drift() - drift, -5f, -3f);
		foreach (int i in new[] { 2, 4 })
		{
			Watch(1f);
			Hit(bonus[i]);
			string name = (i == 2 ? G.Can5Points : G.Can10Points).name + "(Clone)";
			List<Shot> all = Watch(1.5f).FindAll(s => s.Name == name);
			Assert.Equal(new[] { 0, 1, 2, 3, 4 }, all.ConvertAll(s => s.Cannon).ToArray());
			if (i == 4) Assert.True(Time.timeScale < 1f);
		}
		Watch(3f);
		Assert.Equal(1.8f, Time.timeScale);
		Hit(bonus[3]);
		float hit = Time.realtimeSinceStartup;
		List<Shot> fast = Watch(1.5f);
		Assert.True(fast.Count >= 4 && fast[0].At - hit < 0.32f);
		for (int i = 1; i < fast.Count; i++) Assert.InRange(fast[i].At - fast[i - 1].At, 0f, 0.42f);
		// The end comes at once, or a second on when the can's own point lands after it.
		Hit(bonus[5]);
		Levels.Run(1.05f);
		Assert.NotNull(Object.FindObjectOfType<GameOver>());
		NoErrors();
	}

	[Fact]
	public void NinjaClockTicksEndsTheGameReportsAndMarksANewRecord()
	{
		GameCenterBinding.authenticateLocalPlayer();
		SecurePrefs.SetInt("HighScoreNinja", 3);
		Application.LoadLevel(4);
		G.GameTime = 15;
		Levels.Run(0.5f);
		Assert.False(G.NewRecord.activeSelf);
		Hit(G.Can5Points);
		Assert.True(G.NewRecord.activeSelf);
		PlayClockOut(Clock, G.audio);
		Levels.Run(0.5f);
		Assert.NotNull(Object.FindObjectOfType<GameOver>());
		Assert.True(G.Points >= 5);
		Assert.Equal(G.Points, SecurePrefs.GetInt("HighScoreNinja", 0));
		Assert.Equal(G.Points, Board("CK2_TimeAttack"));
		NoErrors();
	}
}
