using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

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
}
