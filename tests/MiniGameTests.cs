/*
 * Plays level 5 through Levels' taps, throws and frames, and checks the stage panel's texts and
 * flags, the dialogs, PlayerPrefs, leaderboards and Time.timeScale. Play sets the kept best score
 * in CK3HiScore, loads the level, presses the teaser's Play and records the start time that the
 * clock checks compare against. Most tests therefore begin with it. P is looked up on every
 * access, so it follows the panel through reloads and restarts. Hit throws at cans by name and
 * waits after each, so each score lands before the next throw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The minigame (level 5): teaser and start, letters, clock and game over, the stage panel's
// buttons, pause, and the dialogs' animations, played through taps and throws.
public class MiniGameTests : GameTest
{
	static DialogStagePanel P { get { return Object.FindObjectOfType<DialogStagePanel>(); } }
	static TDialog Dialog(string name) { return TSingleton<DialogManager>.singleton.GetDialog(name); }
	/// <summary>
	/// Order is time, points, multiplier, best, matching arrays such as {"01:00", "0", "1", "40"}.
	/// </summary>
	static string[] Hud() { return new[] { P._Time.text, P._Points.text, P._Multiplier.text, P._MyBest.text }; }
	static int Clock() { return Clock(P._Time); }
	static bool Balls() { return GameObject.Find("Ball(Clone)") != null; }
	/// <summary>
	/// Real time when the teaser's Play was pressed, set by Play and read by the clock check in
	/// LettersScoreAndWordsRaiseTheMultiplier.
	/// </summary>
	static float started;

	// Lets a dialog come in, then taps its button.
	static void Press(TDialog d, string button)
	{
		// Half a second lets the dialog come in first. The assertion carries the button's name as
		// its message.
		Levels.Run(0.5f);
		Assert.True(Levels.Tap(d.GetButtonCollider(button).gameObject), button);
	}

	static void Escape()
	{
		// Down and up each get their own frame, so the game sees the key press and its release
		// separately.
		Input.KeyDown(KeyCode.Escape);
		Levels.Step();
		Input.KeyUp(KeyCode.Escape);
		Levels.Step();
	}

	// Opens level 5 with a kept best score and presses the teaser's Play.
	static void Play(int best = 0)
	{
		PlayerPrefs.SetInt("CK3HiScore", best);
		Load(5);
		Press(Dialog("CK3Zajawka"), "Play");
		started = Time.realtimeSinceStartup;
		Levels.Run(1f);
	}

	// Throws at the cans by letter ("" the time can), each a hit.
	static void Hit(params string[] cans)
	{
		foreach (string c in cans)
		{
			// An empty string picks the time can. The 1.2 seconds after each throw let the ball
			// land and score before the next one.
			Assert.True(Levels.ThrowAt(GameObject.Find(c == "" ? "TimeCan" : "Can " + c)).Hits, c);
			Levels.Run(1.2f);
		}
	}

	static void SlowMotionEnds()
	{
		// Waits up to 600 frames for the time scale to get back to 2, the stage's running speed
		// asserted elsewhere.
		for (int i = 0; i < 600 && Time.timeScale < 2f; i++) Levels.Step();
	}

	[Fact]
	public void TeaserPlayStartsTheStageAndThrows()
	{
		PlayerPrefs.SetInt("CK3HiScore", 40);
		Load(5);
		Assert.True(Dialog("CK3Zajawka").Visible);
		Levels.ThrowAt(GameObject.Find("Can C"));
		// Before Play, throws make no ball.
		Assert.False(Balls());
		Press(Dialog("CK3Zajawka"), "Play");
		Levels.Run(0.6f);
		Assert.False(Dialog("CK3Zajawka").Visible);
		Assert.Equal(new[] { "01:00", "0", "1", "40" }, Hud());
		Rigidbody ball = Object.FindObjectOfType<PilkaNaBlacieMiniGame>().rigidbody;
		Levels.ThrowAt(GameObject.Find("Can C"));
		Levels.Step();
		Assert.True(Balls());
		// Throwing at Can C pushes the ball on the stand to positive x.
		Assert.True(ball.velocity.x > 0f);
		NoErrors();
	}

	[Fact]
	public void LettersScoreAndWordsRaiseTheMultiplier()
	{
		Play(15);
		Hit("", "H", "C");
		// The time can adds to the 60-second clock: the shown seconds must be within 1 of 66 minus
		// the real time gone. For example, 3.6 seconds in, the clock reads 62.4 to 63.4.
		Assert.InRange(Clock() - (66f - (Time.realtimeSinceStartup - started)), 0f, 1f);
		Assert.Equal("10", P._Points.text);
		Assert.False(P._NewHiScore.activeSelf);
		Hit("A");
		// Reaching 20 points beats the kept 15, so the new-best flag lights and the best shows 20.
		Assert.True(P._NewHiScore.activeSelf);
		Assert.Equal("20", P._MyBest.text);
		Hit("N", "T");
		Assert.Equal("50", P._Points.text);
		SlowMotionEnds();
		// After N and T the points are 50, and once slow motion ends the multiplier reads 2 while
		// its bounce animation is stopped.
		Assert.Equal("2", P._Multiplier.text);
		Assert.True(P._MultiplierInOut.Visible);
		Assert.False(P._AnimBounceMultiplie.isPlaying);
		Hit("H", "I", "T");
		SlowMotionEnds();
		Assert.Equal(new[] { "110", "3" }, new[] { P._Points.text, P._Multiplier.text });
		Assert.True(P._AnimBounceMultiplie.isPlaying);
		// Hitting N now hides the multiplier display.
		Hit("N");
		Assert.False(P._MultiplierInOut.Visible);
		NoErrors();
	}

	[Fact]
	public void TheWallStopsABallThatSoundsItsHit()
	{
		Play();
		// Over the cans, at the wall.
		Levels.Throw(Levels.Aim(new Bounds(new Vector3(0f, 1.5f, 1.5f), Vector3.one * 0.1f), Vector3.zero));
		Levels.Run(0.5f);
		GameObject ball = GameObject.Find("Ball(Clone)");
		Assert.Equal(1, ball.GetComponent<AudioSource>().playCount);
		// The ball stops before the wall's near face, having played its hit sound exactly once.
		Assert.True(ball.transform.position.z < GameObject.Find("Sciana").collider.bounds.min.z);
		NoErrors();
	}

	[Fact]
	public void ClockEndsTheStageAndContinueStartsAnew()
	{
		GameCenterBinding.authenticateLocalPlayer();
		Play(5);
		Levels.Run(9.5f);
		Assert.Equal(50, Clock());
		Hit("C");
		AudioSource tick = P._SfxTickTak;
		List<float> pitches = new List<float>();
		// Records the pitch each time the tick sound starts, until the clock is down to 1. The
		// checks expect 9 or 10 ticks with a rising pitch that ends more than 0.4 above the first.
		while (Clock() > 1)
		{
			int n = tick.playCount;
			Levels.Step();
			if (tick.playCount > n) pitches.Add(tick.pitch);
		}
		Assert.InRange(pitches.Count, 9, 10);
		for (int i = 1; i < pitches.Count; i++) Assert.True(pitches[i] >= pitches[i - 1]);
		Assert.True(pitches[pitches.Count - 1] > pitches[0] + 0.4f);
		Levels.Run(0.5f);
		// A swipe after time is up still makes a ball, which Continue then removes.
		Levels.Swipe(new Vector2(Screen.width / 2f, 20f), new Vector2(Screen.width / 2f, Screen.height * 0.95f));
		Levels.Run(0.8f);
		Assert.Equal("00:00", P._Time.text);
		Assert.True(Dialog("GameOver").Visible);
		// The single hit's 10 points beat the kept 5 and are stored.
		Assert.Equal(10, PlayerPrefs.GetInt("CK3HiScore"));
		List<GameCenterScore> board = null;
		Action<List<GameCenterScore>> h = s => board = s;
		// The handler is attached only around retrieveScores, so board is set only if the scores
		// are delivered during that call.
		GameCenterManager.scoresLoaded += h;
		GameCenterBinding.retrieveScores(false, GameCenterLeaderboardTimeScope.AllTime, 1, 10, "CK2_Minigame");
		GameCenterManager.scoresLoaded -= h;
		Assert.Equal(10, board[0].value);
		Assert.True(Balls());
		Assert.True(Levels.Tap(Dialog("GameOver").GetButtonCollider("Continue").gameObject));
		Assert.False(Balls());
		Levels.Run(0.5f);
		Assert.Equal(new[] { "01:00", "0", "1", "10" }, Hud());
		Assert.False(Balls());
		NoErrors();
	}

	[Fact]
	public void BestKeptByAStageLeftByMenuOrRestart()
	{
		GameCenterBinding.authenticateLocalPlayer();
		Play(20);
		Hit("C", "A", "N");
		Press(P, "IAP");
		Press(Dialog("Are You Sure"), "Yes");
		// Leaving through IAP and Yes keeps the 30 that beat the kept 20, so the reloaded stage
		// shows 30 as best.
		Load(5);
		Assert.Equal("30", P._MyBest.text);
		Press(Dialog("CK3Zajawka"), "Play");
		Hit("C", "A", "N", "T");
		Press(P, "Restart");
		Press(Dialog("Are You Sure"), "Yes");
		Levels.Run(0.5f);
		// After Restart and Yes, the best shows 50 from the stage just left.
		Assert.Equal("50", P._MyBest.text);
		Hit("C", "A", "N");
		// 65 seconds outlast the clock. The final 30 points stay below the best of 50, so no
		// new-best flag appears and 50 is both stored and on the board.
		Levels.Run(65f);
		Assert.True(Dialog("GameOver").Visible);
		Assert.Equal(new[] { "30", "50" }, new[] { P._Points.text, P._MyBest.text });
		Assert.False(P._NewHiScore.activeSelf);
		Assert.Equal(50, PlayerPrefs.GetInt("CK3HiScore"));
		Assert.Equal(50, Board("CK2_Minigame"));
		NoErrors();
	}

	[Fact]
	public void MuteAndRestartAskFirst()
	{
		Play();
		Press(P, "Mute");
		Assert.Equal(0f, AudioListener.volume);
		Assert.Same(P._TextureSoundOff, P._IconMute.material.GetTexture("_MainTex"));
		Press(P, "Mute");
		Assert.Equal(1f, AudioListener.volume);
		Hit("C");
		Press(P, "Restart");
		// Asking before Restart pauses time. After No, the clock stays unchanged until frames
		// pass, then runs again with the points kept.
		Assert.Equal(0f, Time.timeScale);
		string t = P._Time.text;
		Press(Dialog("Are You Sure"), "No");
		Assert.Equal(t, P._Time.text);
		Levels.Run(1.5f);
		Assert.Equal("10", P._Points.text);
		Assert.NotEqual(t, P._Time.text);
		Press(P, "Restart");
		Press(Dialog("Are You Sure"), "Yes");
		Levels.Run(0.5f);
		Assert.Equal(new[] { "01:00", "0" }, new[] { P._Time.text, P._Points.text });
		// Yes resets clock and points and brings the time scale back to 2.
		Assert.Equal(2f, Time.timeScale);
		NoErrors();
	}

	[Fact]
	public void BackAndEscapeAskThenOpenTheMenu()
	{
		Play();
		Press(P, "IAP");
		Press(Dialog("Are You Sure"), "No");
		Levels.Run(1f);
		Assert.Equal(2f, Time.timeScale);
		Escape();
		// Escape asks the same question as IAP, pausing time until it is answered.
		Assert.Equal(0f, Time.timeScale);
		Press(Dialog("Are You Sure"), "Yes");
		Levels.Run(0.2f);
		Assert.NotNull(Object.FindObjectOfType<GameStatusMENU>());
		NoErrors();
	}

	[Fact]
	public void EscapeWhenTimeIsUpOpensTheMenuAtOnce()
	{
		Play();
		Levels.Run(60f);
		Assert.True(Dialog("GameOver").Visible);
		// Once the clock has run out and GameOver shows, Escape opens the menu without asking.
		Escape();
		Levels.Run(0.2f);
		Assert.NotNull(Object.FindObjectOfType<GameStatusMENU>());
		NoErrors();
	}

	[Fact]
	public void TeaserButtonStopsThrowsUntilPlay()
	{
		Play();
		Hit("C");
		Press(P, "ZajawkaButton");
		Levels.Run(0.3f);
		Assert.True(Dialog("CK3Zajawka").Visible);
		// The teaser button brings the teaser back, and throws make no ball until Play is pressed
		// again.
		Assert.False(Balls());
		Levels.ThrowAt(GameObject.Find("Can A"));
		Assert.False(Balls());
		Press(Dialog("CK3Zajawka"), "Play");
		Hit("A");
		// The A hit adds 10 to the earlier 10.
		Assert.Equal("20", P._Points.text);
		NoErrors();
	}

	[Fact]
	public void ApplicationPauseShowsPauseDialog()
	{
		Load(5);
		Runtime.Pause(true);
		// A pause before the stage starts shows no Pause dialog.
		Assert.False(Dialog("Pause").Visible);
		Runtime.Pause(false);
		Press(Dialog("CK3Zajawka"), "Play");
		Levels.Run(1f);
		Runtime.Pause(true);
		Runtime.Pause(false);
		Assert.True(Dialog("Pause").Visible);
		// A pause during the stage shows Pause, stops time and freezes the clock until Resume
		// brings the scale back to 2.
		Assert.Equal(0f, Time.timeScale);
		string t = P._Time.text;
		Levels.Run(2f);
		Assert.Equal(t, P._Time.text);
		Press(Dialog("Pause"), "Resume");
		Levels.Run(1.5f);
		Assert.False(Dialog("Pause").Visible);
		Assert.Equal(2f, Time.timeScale);
		Assert.NotEqual(t, P._Time.text);
		NoErrors();
	}

	[Fact]
	public void DialogsAnimateInAndOut()
	{
		Load(5);
		DialogInOut teaser = Dialog("CK3Zajawka").GetComponent<DialogInOut>();
		Press(Dialog("CK3Zajawka"), "Play");
		Levels.Run(0.1f);
		// 0.1 seconds after Play, the teaser button is visible but not yet active.
		Assert.False(P._BtnZajawkaMove.IsActive);
		Assert.True(P._BtnZajawkaMove.Visible);
		Levels.Run(0.15f);
		// The teaser's fade is about halfway at 0.25 seconds, and the teaser is inactive by 0.55
		// seconds, when the panel's buttons show.
		Assert.InRange(teaser.GetComponent<Animation>()["ZajawkaFade"].normalizedTime, 0.4f, 0.6f);
		Levels.Run(0.3f);
		Assert.False(teaser.gameObject.activeSelf);
		Assert.True(P.GetButtonCollider("Mute").renderer.enabled);
		Assert.True(P._BtnZajawkaMove.IsActive);
		Press(P, "ZajawkaButton");
		Levels.Run(0.3f);
		// Pressing the teaser button removes that button while the teaser returns.
		Assert.False(P._BtnZajawkaMove.gameObject.activeSelf);
		Press(Dialog("CK3Zajawka"), "Play");
		Press(P, "Restart");
		Levels.Run(0.3f);
		Transform sure = Dialog("Are You Sure").transform;
		Assert.Equal(Vector3.one, sure.localScale);
		// The No button is found among the dialog's children by name, not through
		// GetButtonCollider.
		Assert.True(Levels.Tap(Array.Find(sure.GetComponentsInChildren<Transform>(), c => c.name == "No").gameObject));
		Levels.Run(0.1f);
		// The dialog shrinks after No and is inactive within 0.3 seconds.
		Assert.InRange(sure.localScale.x, 0.1f, 0.9f);
		Levels.Run(0.2f);
		Assert.False(sure.gameObject.activeSelf);
		NoErrors();
	}
}
