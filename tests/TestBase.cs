using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from a clean engine and clean services, with the example's level loader.
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		Runtime.Reset();
		GameCenterBinding.Reset();
		EtceteraBinding.Shown.Clear();
		FlurryAnalytics.Events.Clear();
		Application.OpenedURLs.Clear();
		Levels.Register();
	}

	public void Dispose()
	{
		Runtime.Reset();
	}

	// Loads a level the way the game does, and lets it start.
	protected static void Load(int level, float seconds = 0.2f)
	{
		Application.LoadLevel(level);
		Levels.Run(seconds);
	}

	// Script exceptions are caught and logged by the engine stand-in: a test fails on them.
	protected static void NoErrors()
	{
		List<string> errors = Debug.Messages.FindAll(m => m.StartsWith("Error") && m.Contains("Exception"));
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	// The local player's score on a Game Center board, -1 for none.
	protected static long Board(string board)
	{
		long score = -1;
		Action<List<GameCenterScore>> h = l => { if (l.Count > 0) score = l[0].value; };
		GameCenterManager.scoresForPlayerIdLoaded += h;
		GameCenterBinding.retrieveScoresForPlayerId(GameCenterBinding.LocalPlayerId, board);
		GameCenterManager.scoresForPlayerIdLoaded -= h;
		return score;
	}

	// The local player's achievements on Game Center: identifier to percent complete.
	protected static Dictionary<string, float> Achieved()
	{
		Dictionary<string, float> got = new Dictionary<string, float>();
		Action<List<GameCenterAchievement>> h = l => { foreach (GameCenterAchievement a in l) got[a.identifier] = a.percentComplete; };
		GameCenterManager.achievementsLoaded += h;
		GameCenterBinding.getAchievements();
		GameCenterManager.achievementsLoaded -= h;
		return got;
	}

	// The app is closed and started again: prefs stay, every object goes.
	protected static void Relaunch()
	{
		foreach (GameObject go in Object.FindObjectsOfType<GameObject>()) if (go && go.transform.parent == null) Object.DestroyImmediate(go);
		Load(0);
	}

	// A clock text "m:ss" in seconds.
	protected static int Clock(TextMesh text)
	{
		string[] p = text.text.Split(':');
		return int.Parse(p[0]) * 60 + int.Parse(p[1]);
	}

	// Runs a mode's clock to zero: one tick a second in the last 10 s, the pitch rising in the last 5.
	protected static void PlayClockOut(Func<int> clock, AudioSource tick)
	{
		float pitch = 0f;
		while (clock() > 0)
		{
			int s = clock(), ticks = tick.playCount;
			Levels.Step();
			if (clock() == s) continue;
			Assert.Equal(clock() <= 10 ? ticks + 1 : ticks, tick.playCount);
			if (clock() <= 10) Assert.True(clock() >= 5 ? tick.pitch == 1f : tick.pitch > pitch);
			pitch = tick.pitch;
		}
	}
}
