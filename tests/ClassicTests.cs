/*
 * Drives classic mode through the level helpers. Each test loads level 3, throws at or past cans
 * with simulated swipes, and advances game time. It then checks the score, ball count, bonus, HUD
 * icons, dialogs and saved counters that result. Static progress on GameStatusNormal (balls,
 * bonus, level, high score) and PlayerPrefs keys are set before Load, so the level starts from
 * that state; that is why each Progress call comes before its Load. The helpers chain into
 * PlayToGameOver, which clears level one, scores on level two, then misses until a GameOver object
 * appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Classic mode (level 3), its in-game GUI, its game-over screen and its achievements. The
// example's classic levels: Level1 one can and an extra-ball bonus, Level2 two cans, Level3 three.
public class ClassicTests : GameTest
{
	/// <summary>
	/// Reads GameStatusNormal.instance on every access, so after a reload it gives whatever
	/// instance is current rather than a stale one.
	/// </summary>
	static GameStatusNormal G { get { return GameStatusNormal.instance; } }

	static GameObject Can()
	{
		// Only a can above y = -1 whose rigidbody is asleep counts, which skips cans already
		// knocked down or still moving; FirstOrDefault yields null when none qualifies, and then
		// so does Can().
		Puszka p = Object.FindObjectsOfType<Puszka>().FirstOrDefault(c => c.transform.position.y > -1f && c.rigidbody.IsSleeping());
		return p != null ? p.gameObject : null;
	}

	/// <summary>
	/// Fails the test unless the planned throw reports a hit, then gives the hit 1.5 s of game time
	/// to play out before the next step.
	/// </summary>
	static void Hit(GameObject target) { Assert.True(Levels.ThrowAt(target).Hits); Levels.Run(1.5f); }

	// A swipe from the bottom fifth straight up at the far left: a ball that meets nothing.
	static void Miss() { Levels.Swipe(new Vector2(30f, 50f), new Vector2(30f, 600f)); Levels.Run(0.5f); }

	/// <summary>
	/// The presence of any GameOver component in the scene is the game-over signal.
	/// </summary>
	static bool Over { get { return Object.FindObjectOfType<GameOver>() != null; } }

	// From a new game: clears the first level with one throw, knocks `hits` cans of the second
	// (2 points each, the bonus being 2), then misses with every ball left until the game is over.
	static void PlayToGameOver(int hits)
	{
		Load(3, 3f);
		Hit(Can());
		// The 4 s run after clearing level one lets the next level's cans be set up before Can()
		// looks for them.
		Levels.Run(4f);
		for (int i = 0; i < hits; i++) Hit(Can());
		Levels.Run(4f);
		while (G.BallsNo_Local > 0) Miss();
		// Six seconds after the last miss lets the final ball land and the game-over screen appear
		// before the assertion.
		Levels.Run(6f);
		Assert.True(Over);
	}

	/// <summary>
	/// Seeds the static progress that Load reads on start; level defaults to 0, the first classic
	/// level.
	/// </summary>
	static void Progress(int balls, int bonus, int level = 0)
	{
		GameStatusNormal.BallsNo = balls;
		GameStatusNormal.Bonus = bonus;
		GameStatusNormal.Level = level;
	}

	/// <summary>
	/// Key-down and key-up each get their own frame, so the game sees a full press rather than both
	/// edges in one update.
	/// </summary>
	static void Esc() { Input.KeyDown(KeyCode.Escape); Levels.Step(); Input.KeyUp(KeyCode.Escape); Levels.Step(); }

	// ------------------------------------------------------------------ play

	[Fact]
	public void NewGameHasFiveBallsAndACanDownScoresOnTheHud()
	{
		Load(3, 3f);
		// A fresh game has five balls, with icon 0 on the ball counter.
		Assert.Equal(5, G.BallsNo_Local);
		Assert.Equal(0, G.BallsText.IconID);
		// A swipe that starts above the bottom fifth throws nothing.
		Levels.Swipe(new Vector2(400f, 300f), new Vector2(400f, 700f));
		Assert.Equal(5, G.BallsNo_Local);

		PilkaNaBlacie kulka = Object.FindObjectOfType<PilkaNaBlacie>();
		Assert.True(Levels.ThrowAt(Can()).Hits);
		// Throwing spends a ball at once and moves the counter icon to 1, before the can has
		// fallen.
		Assert.Equal(4, G.BallsNo_Local);
		Assert.Equal(1, G.BallsText.IconID);
		Levels.Run(1.5f);
		Assert.Equal("1", G.PointsText.text);
		Assert.Equal("1", G.HighScoreText.text);
		// The ball on the table stays active while balls remain.
		Assert.True(kulka.gameObject.activeSelf);
		NoErrors();
	}

	// ------------------------------------------------------------------ level cleared

	[Fact]
	public void PerfectLevelRaisesBonusLevelAndBallsAndReloadsWithProgress()
	{
		Load(3, 3f);
		Hit(Can());
		Levels.Run(4f);
		// Clearing level one's single can with one throw moves to Level 1 with two cans; the bonus
		// goes to 2 with its badge shown, and the ball count is back at 5.
		Assert.Equal(1, GameStatusNormal.Level);
		Assert.Equal(2, Object.FindObjectsOfType<Puszka>().Length);
		Assert.Equal("1", G.PointsText.text);
		Assert.True(G.BonusZnaczek.activeSelf);
		Assert.Equal("2", G.BonusText.text);
		Assert.Equal(5, G.BallsNo_Local);
		// The first level marker shows icon 1, and the second stays hidden until its level is
		// reached.
		Assert.Equal(1, G.KreskiLeveli[0].IconID);
		Assert.False(G.KreskiLeveli[1].gameObject.activeSelf);
		NoErrors();
	}

	[Fact]
	public void BonusStaysAtNineOnPerfectAndDropsToOneOtherwise()
	{
		// Starts at level 6 with the bonus already at 9; the level markers then read icons 4 and
		// 1.
		Progress(5, 9, 6);
		Load(3, 3f);
		Assert.Equal(4, G.KreskiLeveli[0].IconID);
		Assert.Equal(1, G.KreskiLeveli[1].IconID);
		Hit(Can());
		// One can at bonus 9 scores 9 points.
		Assert.Equal("9", G.PointsText.text);
		Levels.Run(4f);
		Assert.Equal(9, G.Bonus_Local);
		Assert.Equal(2, G.KreskiLeveli[1].IconID);

		Hit(Can());
		Hit(Can());
		// The next level's two cans at 9 each add 18, making 9 + 18 = 27; when that level ends,
		// the bonus falls back to 1 and its badge is hidden.
		Assert.Equal("27", G.PointsText.text);
		Levels.Run(4f);
		Assert.Equal(1, G.Bonus_Local);
		Assert.False(G.BonusZnaczek.activeSelf);
		NoErrors();
	}

	// ------------------------------------------------------------------ out of balls

	[Fact]
	public void OutOfBallsEndsTheGameReportsAndKeepsTheNewRecord()
	{
		// Signs the local player in, so the end-of-game score is reported to the board read below.
		GameCenterBinding.authenticateLocalPlayer();
		GameStatusNormal.HighScore = 1;
		// With HighScore seeded at 1, PlayToGameOver(1) scores 1 on level one plus 2 for one can
		// on level two; 3 is both the new record and the value on the CK2_ClassicMode board.
		PlayToGameOver(1);
		Assert.True(G.NewRecord.activeSelf);
		Assert.Equal(3, Board("CK2_ClassicMode"));

		// A reload starts a new game with five balls, while the stored best keeps the 3.
		Load(3, 3f);
		Assert.Equal("3", G.HighScoreText.text);
		Assert.Equal(5, G.BallsNo_Local);
		NoErrors();
	}

	[Fact]
	public void FirstBestShowsNoRecordSign()
	{
		PlayToGameOver(0);
		// With no prior best seeded, the first game's score shows no record sign and does not
		// raise CommonStatus.GamesWonNo.
		Assert.False(G.NewRecord.activeSelf);
		Assert.Equal(0, CommonStatus.GamesWonNo);
		NoErrors();
	}

	// ------------------------------------------------------------------ extra ball

	[Fact]
	public void ExtraBallBonusGivesABallAndShowsTheBadge()
	{
		// Six balls and bonus 1 on level 0; the throw goes at the Bonus object instead of a can.
		Progress(6, 1);
		Load(3, 3f);
		Hit(Object.FindObjectOfType<Bonus>().gameObject);
		// The throw spends one ball and the extra ball gives it back, leaving 6, and the badge
		// counts 1.
		Assert.Equal(6, G.BallsNo_Local);
		Assert.True(G.ExtraBallZnaczek.activeSelf);
		Assert.Equal("1", G.ExtraBallText.text);
		NoErrors();
	}

	[Fact]
	public void ExtraBallOnTheLastBallBringsBackTheLastBall()
	{
		Progress(1, 1);
		Load(3, 3f);
		PilkaNaBlacie kulka = Object.FindObjectOfType<PilkaNaBlacie>();
		// With only one ball left, the ball on the table uses the last-ball texture.
		Assert.Same(G.LastBallTexture, kulka.renderer.material.GetTexture("_MainTex"));
		Hit(Object.FindObjectOfType<Bonus>().gameObject);
		Levels.Run(6f);
		// The extra ball refunds the thrown last ball, so 6 s later the game still runs with one
		// ball and the same texture.
		Assert.Equal(1, G.BallsNo_Local);
		Assert.True(kulka.gameObject.activeSelf);
		Assert.Same(G.LastBallTexture, kulka.renderer.material.GetTexture("_MainTex"));
		Assert.False(Over);
		NoErrors();
	}

	// ------------------------------------------------------------------ in-game GUI

	[Fact]
	public void GuiRestartAsksThenClearsProgressMuteAndPauseResume()
	{
		Load(3, 3f);
		Hit(Can());
		Levels.Run(4f);
		GameGUI gui = GameGUI.instance;
		Assert.True(Levels.Tap(gui.RestartButton));
		// Asking to restart freezes time at scale 0 while the yes/no dialog is up; No restores the
		// in-game scale of 2.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(gui.YesNoDialog.activeSelf);
		Assert.True(Levels.Tap(gui.NoButton));
		Assert.Equal(2f, Time.timeScale);
		Levels.Run(1f);
		// The dialog is only gone after the 1 s run, so closing it takes frames.
		Assert.False(gui.YesNoDialog.activeSelf);

		Levels.Tap(gui.RestartButton);
		Levels.Tap(gui.YesButton);
		Levels.Run(3f);
		// Yes wipes progress: level 0, no points and five balls.
		Assert.Equal(0, GameStatusNormal.Level);
		Assert.Equal("0", G.PointsText.text);
		Assert.Equal(5, G.BallsNo_Local);

		// The restart reloads the level, so the GUI instance is fetched again before its buttons
		// are tapped.
		gui = GameGUI.instance;
		Levels.Tap(gui.Mute);
		Levels.Run(1f);
		// Mute and UnMute set AudioListener.volume to 0 and back to 1.
		Assert.Equal(0f, AudioListener.volume);
		Levels.Tap(gui.UnMute);
		Levels.Run(1f);
		Assert.Equal(1f, AudioListener.volume);

		// An application pause and resume opens the pause dialog on the next frame with time
		// stopped; UnPause restores scale 2 and clears CommonStatus.instance.block.
		Runtime.Pause(true);
		Runtime.Pause(false);
		Levels.Step();
		Assert.True(gui.PauseDialog.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Levels.Tap(gui.UnPause));
		Assert.Equal(2f, Time.timeScale);
		Assert.False(CommonStatus.instance.block);
		NoErrors();
	}

	[Fact]
	public void GuiExitAndEscapeAskAndYesReturnsToTheMenu()
	{
		Load(3, 3f);
		GameGUI gui = GameGUI.instance;
		Levels.Tap(gui.ExitButton);
		Assert.True(gui.YesNoDialog.activeSelf);
		// Escape with the dialog open closes it and time resumes at scale 2; a second Escape a
		// second later opens it again with time stopped.
		Esc();
		Assert.Equal(2f, Time.timeScale);
		Levels.Run(1f);
		Esc();
		Assert.Equal(0f, Time.timeScale);
		Levels.Tap(gui.YesButton);
		Levels.Run(3f);
		// Yes loads level 1, the menu.
		Assert.Equal(1, Application.loadedLevel);
		NoErrors();
	}

	// ------------------------------------------------------------------ game-over screen

	[Fact]
	public void GameOverPropRestartAndExit()
	{
		// One ball and a single miss end the game straight away.
		Progress(1, 1);
		Load(3, 3f);
		Miss();
		Levels.Run(6f);
		GameOver over = Object.FindObjectOfType<GameOver>();
		Assert.True(Levels.Tap(over.SpadajacyItem));
		// Tapping the game-over prop gives it a push along +z of more than 0.5.
		Assert.True(over.SpadajacyItem.rigidbody.velocity.z > 0.5f);
		Levels.Tap(over.Restart);
		Levels.Run(3f);
		Assert.False(Over);
		// Restart from game over begins a fresh game with five balls.
		Assert.Equal(5, G.BallsNo_Local);

		while (G.BallsNo_Local > 0) Miss();
		Levels.Run(6f);
		bool exited = false;
		// The handler is attached only around the tap, because the event is static and would
		// otherwise outlive the test.
		Action h = () => exited = true;
		GameOver.EventBtnExitPressed += h;
		Levels.Tap(Object.FindObjectOfType<GameOver>().Exit);
		GameOver.EventBtnExitPressed -= h;
		Assert.True(exited);
		Levels.Run(3f);
		Assert.Equal(1, Application.loadedLevel);
		NoErrors();
	}

	// ------------------------------------------------------------------ achievements

	[Fact]
	public void FirstThrowWinsRunningAwardAndAMissedOneResets()
	{
		GameCenterBinding.authenticateLocalPlayer();
		// The saved strike counter starts at 2; clearing the first level with its first throw
		// makes it 3 and awards CK2_E07 in full.
		PlayerPrefs.SetInt("AchStrikesNo", 2);
		Load(3, 3f);
		Hit(Can());
		Levels.Run(4f);
		Assert.Equal(100f, Achieved()["CK2_E07"]);
		Assert.Equal(3, Achievements.instance.StrikesNo);
		Hit(Can());
		Hit(Can());
		Levels.Run(4f);
		// Clearing the next level with two throws resets the saved counter to 0.
		Assert.Equal(0, PlayerPrefs.GetInt("AchStrikesNo"));
		NoErrors();
	}

	[Fact]
	public void WinOnTheLastBallAwards()
	{
		GameCenterBinding.authenticateLocalPlayer();
		Progress(1, 1);
		Load(3, 3f);
		Hit(Can());
		Levels.Run(4f);
		Dictionary<string, float> got = Achieved();
		// Clearing on the last ball awards CK2_E04, while CK2_E07 is not reported at all.
		Assert.Equal(100f, got["CK2_E04"]);
		Assert.False(got.ContainsKey("CK2_E07"));
		NoErrors();
	}

	[Fact]
	public void CanEdgeAndBallOnBallCountersAreSavedAndRestored()
	{
		// Seeding CansHit through prefs shows that the counter is loaded at start and saved back.
		PlayerPrefs.SetInt("AchCansHit", 5);
		Load(3, 3f);
		// Two balls on one line: the second meets the first where it stopped the can.
		Levels.Plan p = Levels.Aim(Can());
		Levels.Throw(p);
		Levels.Throw(p);
		Levels.Run(5f);
		// The shared plan knocks one can, so 5 + 1 = 6; the second ball meeting the first raises
		// HitBall, and the edge counter also rises.
		Assert.Equal(6, Achievements.instance.CansHit);
		Assert.True(Achievements.instance.HitBall > 0);
		Assert.True(Achievements.EdgeHitNo > 0);
		Assert.Equal(6, PlayerPrefs.GetInt("AchCansHit"));
		Assert.Equal(Achievements.instance.HitBall, PlayerPrefs.GetInt("AchHitBall"));
		NoErrors();
	}

	[Fact]
	public void TenthNewRecordAsksForAReviewUntilAnsweredOk()
	{
		// Nine saved wins plus this game's new record make the tenth.
		PlayerPrefs.SetInt("GamesWonNo", 9);
		GameStatusNormal.HighScore = 1;
		PlayToGameOver(1);
		// Exactly one review request has been shown, and answering OK stores ReviewSent = 1.
		Assert.Single(EtceteraBinding.Shown.FindAll(s => s.StartsWith("review request")));
		EtceteraManager.AnswerAlert("OK!");
		Assert.Equal(1, PlayerPrefs.GetInt("ReviewSent"));

		// A second record game (1 + 2 × 2 = 5, above the stored 3) shows no further request, and
		// GamesWonNo reads 0 afterwards.
		PlayToGameOver(2);
		Assert.True(G.NewRecord.activeSelf);
		Assert.Single(EtceteraBinding.Shown.FindAll(s => s.StartsWith("review request")));
		Assert.Equal(0, CommonStatus.GamesWonNo);
		NoErrors();
	}
}
