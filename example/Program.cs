// The start: registers the level loader, then plays as a player would (knocks a mode's can at the
// menu, throws until the game is over) and prints what the game shows.
//   Example        boot like the device: sign in, menu, the Normal can, classic mode
//   Example 1      start in the menu, the Normal can, classic mode
//   Example 2..5   boot, then the can of that level at the menu: 2 practice, 3 classic,
//                  4 ninja, 5 minigame
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

internal static class Program
{
	const int FrameCap = 60 * 240;

	static readonly Dictionary<int, string> hud = new Dictionary<int, string>();
	static readonly System.Random hand = new System.Random(7);
	static int mode;
	static bool miniOver;
	static int throws, waited, modeThrows;

	public static int Main(string[] args)
	{
		int arg = 0;
		if (args.Length > 0 && (!int.TryParse(args[0], out arg) || arg < 0 || arg > 5))
		{
			Console.WriteLine("usage: Example [level 0-5]");
			return 2;
		}
		mode = arg >= 2 ? arg : 3;

		// One seed, so that each run plays the same game.
		UnityEngine.Random.InitState(1);
		Levels.Register();
		Levels.OnFrame = Watch;
		CanHitManager.EventGameOver += () => miniOver = true;
		Application.LoadLevel(arg >= 2 ? 0 : arg);

		bool over = false;
		while (Levels.Frames < FrameCap && !over)
		{
			int level = Application.loadedLevel;
			if (level == 1) PlayMenu();
			else if (level == mode) over = PlayMode();
			else Levels.Step();
		}
		if (!over) Console.WriteLine("[end] stopped after " + Levels.Frames + " frames without a game over");
		else
		{
			Console.WriteLine("[game over] " + FinalScore());
			Levels.Run(2f);
			if (mode != 5) LeaveGameOver();
		}
		int errors = Summary();
		return over && errors == 0 ? 0 : 1;
	}

	// ---------------------------------------------------------------- what the game shows

	static void Watch()
	{
		foreach (TextMesh t in Object.FindObjectsOfType<TextMesh>())
		{
			// A text is first read a frame after it appears, once its scripts have started.
			string old;
			int id = t.GetInstanceID();
			if (!hud.TryGetValue(id, out old)) { hud[id] = null; continue; }
			if (old == t.text) continue;
			hud[id] = t.text;
			if (!string.IsNullOrEmpty(t.text) && !t.text.Contains("{0}")) Console.WriteLine("[hud] " + t.name + ": " + t.text);
		}
	}

	static int Summary()
	{
		Console.WriteLine("[end] " + Levels.Frames + " frames, " + Time.realtimeSinceStartup.ToString("0.0") + " s played, " + throws + " throws");
		Console.WriteLine("[end] alerts and pages shown: " + EtceteraBinding.Shown.Count);
		foreach (string s in EtceteraBinding.Shown) Console.WriteLine("    " + s);
		Console.WriteLine("[end] Game Center shown: " + GameCenterBinding.Shown.Count);
		foreach (string s in GameCenterBinding.Shown) Console.WriteLine("    " + s);
		Console.WriteLine("[end] analytics events: " + FlurryAnalytics.Events.Count);
		foreach (string s in FlurryAnalytics.Events) Console.WriteLine("    " + s);
		Console.WriteLine("[end] addresses opened: " + Application.OpenedURLs.Count);
		foreach (string s in Application.OpenedURLs) Console.WriteLine("    " + s);
		int errors = Debug.Messages.FindAll(m => m.StartsWith("Error")).Count;
		Console.WriteLine("[end] errors logged: " + errors);
		return errors;
	}

	// ---------------------------------------------------------------- the player

	static MenuButton.eButtons ModeCan()
	{
		switch (mode)
		{
			case 2: return MenuButton.eButtons.Practice;
			case 4: return MenuButton.eButtons.NinjaMode;
			case 5: return MenuButton.eButtons.AdsCK3;
			default: return MenuButton.eButtons.Normal;
		}
	}

	// At the menu: look around a moment, then knock the chosen mode's can off the shelf.
	static void PlayMenu()
	{
		Levels.Run(1.5f);
		if (Application.loadedLevel != 1) return;
		foreach (MenuButton b in Object.FindObjectsOfType<MenuButton>())
		{
			if (b.Button != ModeCan() || !b.rigidbody.IsSleeping()) continue;
			Console.WriteLine("[player] throws at the " + b.Button + " can");
			Throw(b.gameObject);
			break;
		}
		Levels.Run(3f);
	}

	static void Throw(GameObject target)
	{
		throws++;
		Levels.ThrowAt(target);
	}

	static void Throw(Levels.Plan plan)
	{
		throws++;
		Levels.Throw(plan);
	}

	// A throw aimed off the target's middle by up to shake either way.
	static Levels.Plan Shaky(GameObject target, float shake, Transform ignore = null)
	{
		Bounds b = target.collider.bounds;
		b.center += new Vector3((float)(hand.NextDouble() * 2 - 1) * shake, (float)(hand.NextDouble() * 2 - 1) * shake, 0f);
		Rigidbody r = target.rigidbody;
		return Levels.Aim(b, r != null && !r.IsSleeping() ? r.velocity : Vector3.zero, ignore != null ? ignore : target.transform);
	}

	// In a mode: one throw (or a wait), then true once the game is over.
	static bool PlayMode()
	{
		if (IsOver()) return true;
		if (mode == 3) PlayClassic();
		else if (mode == 2) PlayPractice();
		else if (mode == 4) PlayNinja();
		else PlayMiniGame();
		return IsOver();
	}

	static bool IsOver()
	{
		if (mode == 5) return miniOver;
		return Object.FindObjectOfType<GameOver>() != null;
	}

	static void PlayClassic()
	{
		GameStatusNormal g = GameStatusNormal.instance;
		if (g == null || CommonStatus.instance == null || CommonStatus.instance.block || g.BallsNo_Local <= 0) { Levels.Run(0.5f); return; }
		foreach (Puszka p in Object.FindObjectsOfType<Puszka>())
		{
			if (!p.rigidbody.IsSleeping() || p.transform.position.y < -1f) continue;
			Throw(p.gameObject);
			Levels.Run(1.2f);
			return;
		}
		Levels.Run(0.5f);
	}

	static void PlayPractice()
	{
		GameStatusPractice g = GameStatusPractice.instance;
		if (g == null || CommonStatus.instance.block) { Levels.Run(0.5f); return; }
		// A bonus can flying up is worth ten seconds.
		foreach (Bonus b in Object.FindObjectsOfType<Bonus>())
		{
			Levels.Plan p = Levels.Aim(b.gameObject);
			if (!p.Hits || b.transform.position.y < -3f) continue;
			Console.WriteLine("[player] throws at the bonus can");
			Throw(p);
			Levels.Run(2f);
			return;
		}
		Tarcza bull = null;
		foreach (Tarcza t in Object.FindObjectsOfType<Tarcza>()) if (t.Zone == 1) bull = t;
		if (bull == null) { Levels.Run(0.3f); return; }
		// Aims for the bullseye; the hand is not always steady.
		Throw(Shaky(bull.gameObject, 0.6f, bull.transform.root));
		Levels.Run(2f);
	}

	static void PlayNinja()
	{
		if (GameStatusNinja.instance == null || CommonStatus.instance.block) { Levels.Run(0.5f); return; }
		foreach (Puszka c in Object.FindObjectsOfType<Puszka>())
		{
			if (c.was_hit || c.rigidbody.IsSleeping() || c.transform.position.y < -4f || !Levels.Aim(c.gameObject).Hits) continue;
			// The hand tires here too.
			Throw(Shaky(c.gameObject, 0.03f * modeThrows++));
			Levels.Run(2f);
			return;
		}
		Levels.Run(0.1f);
	}

	static void PlayMiniGame()
	{
		DialogGameAdvertise teaser = Object.FindObjectOfType<DialogGameAdvertise>();
		if (teaser != null && teaser.Visible)
		{
			Levels.Run(1f);
			Collider play = teaser.GetButtonCollider("Play");
			Console.WriteLine("[player] taps Play");
			Levels.Tap(play.gameObject);
			Levels.Run(1f);
			return;
		}
		CanHitManager m = Object.FindObjectOfType<CanHitManager>();
		if (m == null || Time.timeScale <= 0f) { Levels.Run(0.5f); return; }
		bool slow = m.GetComponent<SlowMotion>().IsEnabled;
		string letter = m.CurrentWord[m.CurrentLetterIndex].ToString();
		GameObject target = null;
		// Now and then the time can, else the next letter (any can while the slow motion lasts).
		TimeCan tc = Object.FindObjectOfType<TimeCan>();
		if (throws % 7 == 6 && tc != null && tc.rigidbody.IsSleeping()) target = tc.gameObject;
		foreach (CharCan c in Object.FindObjectsOfType<CharCan>())
			if (target == null && c.rigidbody.IsSleeping() && (slow || c._Letter == letter)) target = c.gameObject;
		// A letter can knocked off by another can stays away until the next stage: then any can.
		if (target == null && ++waited > 10)
			foreach (CharCan c in Object.FindObjectsOfType<CharCan>())
				if (target == null && c.rigidbody.IsSleeping()) target = c.gameObject;
		if (target == null) { Levels.Run(0.3f); return; }
		waited = 0;
		// The hand tires: each throw lands a little wider of the aim than the one before.
		Throw(Shaky(target, 0.04f * modeThrows++));
		Levels.Run(1.5f);
	}

	static string FinalScore()
	{
		switch (mode)
		{
			case 2: return "score " + GameStatusPractice.instance.Points + ", high score " + GameStatusPractice.instance.HighScore;
			case 3: return "score " + GameStatusNormal.instance.Points_Local + ", high score " + GameStatusNormal.instance.HighScore_Local + ", level " + (GameStatusNormal.Level + 1);
			case 4: return "score " + GameStatusNinja.instance.Points + ", high score " + GameStatusNinja.instance.HighScore;
			default:
				DialogStagePanel p = Object.FindObjectOfType<DialogStagePanel>();
				return "score " + (p != null ? p._Points.text : "?") + ", high score " + PlayerPrefs.GetInt("CK3HiScore", 0);
		}
	}

	// Leaves the game-over screen for the menu through its Exit button.
	static void LeaveGameOver()
	{
		GameOver g = Object.FindObjectOfType<GameOver>();
		if (g == null) return;
		Console.WriteLine("[player] taps Exit");
		Levels.Tap(g.Exit);
		for (int i = 0; i < 300 && Application.loadedLevel != 1; i++) Levels.Step();
		Levels.Run(1f);
	}
}
