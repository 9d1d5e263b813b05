/*
 * Checks the Game Center wrappers that the boot level keeps. Score and achievement reports made
 * while signed out are held, survive a relaunch, and are sent once the player is signed in.
 * Friends' scores choose the next player to beat in each mode. Score challenges are offered and
 * sent only under OS-version, sign-in, network and new-best rules. A static list records every id
 * passed to the report-finished events, so assertions see exactly what was sent. Players and
 * photos are registered through GameCenterBinding before the scene needs them, and ClassicGameOver
 * plays a classic game straight to its game-over screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TemplateValsanix;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Game Center: the wrappers kept by the boot level against the Game Center stand-in.
public class GameCenterTests : GameTest
{
	const string Classic = "CK2_ClassicMode", Me = GameCenterBinding.LocalPlayerId;
	const string Ann = "G:0000000002", Bob = "G:0000000003", Cid = "G:0000000004";
	static readonly List<string> reported = new List<string>();
	static void OnReport(string id) { reported.Add(id); }

	/// <summary>
	/// xUnit builds a new instance per test, so the constructor empties the shared list and
	/// re-subscribes; removing first keeps one handler per event however many tests run.
	/// </summary>
	public GameCenterTests()
	{
		reported.Clear();
		GameCenterManager.reportScoreFinished -= OnReport; GameCenterManager.reportScoreFinished += OnReport;
		GameCenterManager.reportAchievementFinished -= OnReport; GameCenterManager.reportAchievementFinished += OnReport;
	}

	static TGameCenterWrapper GC { get { return TGameCenterWrapper.singleton; } }
	static string Text(string id) { return LocalizationManager.singleton.GetText(id); }
	/// <summary>
	/// Counts the score challenges shown so far.
	/// </summary>
	static int Challenges() { return GameCenterBinding.Shown.Count(s => s.StartsWith("score challenge")); }

	// The boot level; its loader signs the player in at 0.8 s.
	static void Boot(bool signedIn) { Load(0); if (signedIn) Levels.Run(1f); }

	/// <summary>
	/// Writes a blank size×size PNG in a temp subfolder per size, names it after the id with colons
	/// removed, and registers it as that player's photo.
	/// </summary>
	static string Photo(string id, int size)
	{
		string dir = Path.Combine(Path.GetTempPath(), "ck2-photos", size.ToString());
		Directory.CreateDirectory(dir);
		string path = Path.Combine(dir, id.Replace(":", "") + ".png");
		File.WriteAllBytes(path, new Texture2D(size, size).EncodeToPNG());
		GameCenterBinding.AddPlayerPhoto(id, path);
		return path;
	}

	/// <summary>
	/// Two friends on the classic board, at 300 and 150, and one only on the time-attack board.
	/// </summary>
	static void Friends()
	{
		GameCenterBinding.AddPlayerScore(Ann, "Ann", Classic, 300);
		GameCenterBinding.AddPlayerScore(Bob, "Bob", Classic, 150);
		GameCenterBinding.AddPlayerScore(Cid, "Cíd", "CK2_TimeAttack", 10);
	}

	// Boot, signed in, on to the menu, then a classic game played to its end (every ball gone).
	static GameOver ClassicGameOver()
	{
		Load(0, 3f);
		GameStatusNormal.HighScore = 120;
		PlayerPrefs.SetString("SelectedBoard", Classic);
		Load(3, 1f);
		// Zero balls ends the game; up to 1200 frames are stepped until a GameOver appears, which
		// is returned, or null if none does.
		GameStatusNormal.instance.BallsNo_Local = 0;
		for (int i = 0; i < 1200 && !Object.FindObjectOfType<GameOver>(); i++) Levels.Step();
		return Object.FindObjectOfType<GameOver>();
	}

	[Fact]
	public void GameCenterSignInSubmitsTheCacheAndShowsOnceSignedIn()
	{
		Boot(false);
		GC.ReportScore(40, Classic);
		GC.AwardAchievement("CK2_S02");
		// While signed out, nothing is reported. ShowLeaderboard then sends the held score and
		// achievement in that order, turns on completion banners and opens the classic all-time
		// leaderboard.
		Assert.Empty(reported);
		GC.ShowLeaderboard();
		Assert.Equal(new[] { Classic, "CK2_S02" }, reported);
		Assert.Contains("completion banners for achievements", GameCenterBinding.Shown);
		Assert.Contains("leaderboard CK2_ClassicMode (AllTime)", GameCenterBinding.Shown);
		// Clearing the shown log lets the next assertion see only the achievements view.
		GameCenterBinding.Reset();
		GC.ShowAchievements();
		Assert.Contains("achievements", GameCenterBinding.Shown);
		NoErrors();
	}

	[Fact]
	public void GameCenterScoresKeepTheBestUntilConfirmedAcrossARestart()
	{
		Boot(false);
		// Of three scores only the best, 50, is kept; after the pause and relaunch it is sent
		// once, and SubmitSavedScore afterwards sends nothing more.
		GC.ReportScore(30, Classic); GC.ReportScore(50, Classic); GC.ReportScore(20, Classic);
		Runtime.Pause(true);
		Relaunch(); Levels.Run(1f);
		Assert.Equal(new[] { Classic }, reported);
		Assert.Equal(50, Board(Classic));
		GC.SubmitSavedScore();
		Assert.Single(reported);
		NoErrors();
	}

	[Fact]
	public void GameCenterAchievementsAreCachedAndCompletedOnesNotReportedTwice()
	{
		Boot(false);
		// A partial award at 40 and a full one are both held over the relaunch and both sent at
		// sign-in.
		GC.AwardAchievement("CK2_H03", 40f);
		GC.AwardAchievement("CK2_E01");
		Runtime.Pause(true);
		Relaunch(); Levels.Run(1f);
		Assert.Equal(new[] { "CK2_E01", "CK2_H03" }, reported.OrderBy(s => s));
		Assert.Equal(40f, Achieved()["CK2_H03"]);
		// Awarding the completed CK2_E01 again and resubmitting adds no report, while raising
		// CK2_H03 to 60 does update it.
		GC.AwardAchievement("CK2_E01");
		GC.SubmitSavedAchievements();
		Assert.Equal(2, reported.Count);
		GC.AwardAchievement("CK2_H03", 60f);
		Assert.Equal(60f, Achieved()["CK2_H03"]);
		NoErrors();
	}

	[Fact]
	public void GameCenterFriendsToBeatFillTheModesPanel()
	{
		List<string> faces = new List<string>();
		Action<string> h = faces.Add;
		// The static event reports each player id the to-beat panel switches to; the handler is
		// removed before the list is checked.
		GameStatusNormal.EventNewPlayerToBeat += h;
		Load(0);
		Friends();
		Photo(Ann, 64); Photo(Bob, 32);
		GameStatusNormal.HighScore = 100;
		Levels.Run(2.5f);
		GameStatusMENU.instance.onButton(MenuButton.eButtons.Normal);
		Levels.Run(3f);
		GameStatusNormal g = GameStatusNormal.instance;
		// From a best of 100 the nearest higher score is Bob's 150, shown with the default avatar.
		Assert.Equal("150 Bob", g.ToBeatText.text);
		Assert.Same(g.ToBeatDefaultTexture, g.ToBeatAvatar.material.mainTexture);
		// Passing 150 moves the target to Ann's 300, with her 64-pixel photo; passing 300 shows
		// the local player with the current score.
		g.Points_Local = 160;
		Levels.Step();
		Assert.Equal("300 Ann", g.ToBeatText.text);
		Assert.Equal(64, g.ToBeatAvatar.material.mainTexture.width);
		g.Points_Local = 400;
		Levels.Step();
		Assert.Equal("400 Player", g.ToBeatText.text);
		GameStatusNormal.EventNewPlayerToBeat -= h;
		Assert.Equal(new[] { Bob, Ann, Me }, faces);
		NoErrors();
	}

	[Fact]
	public void GameCenterFriendsToBeatShowInPracticeAndNinja()
	{
		GameCenterBinding.AddPlayerScore(Ann, "Ann", "CK2_TargetMode", 90);
		GameCenterBinding.AddPlayerScore(Bob, "Bob", "CK2_TimeAttack", 70);
		// Practice reads its friend from CK2_TargetMode and ninja from CK2_TimeAttack, each
		// against a stored best of 40.
		SecurePrefs.SetInt("HighScorePractice", 40);
		SecurePrefs.SetInt("HighScoreNinja", 40);
		Load(0, 3f);
		GameStatusMENU.instance.onButton(MenuButton.eButtons.Practice);
		Levels.Run(3f);
		Assert.Equal("90 Ann", GameStatusPractice.instance.ToBeatText.text);
		Load(1);
		GameStatusMENU.instance.onButton(MenuButton.eButtons.NinjaMode);
		Levels.Run(3f);
		Assert.Equal("70 Bob", GameStatusNinja.instance.ToBeatText.text);
		NoErrors();
	}

	[Fact]
	public void GameCenterFriendsToBeatSkipThePlayerAndAreSavedPerBoard()
	{
		Load(0);
		Friends();
		Levels.Run(1f);
		// The player's own 200 on the board is skipped: 160 gives Ann, 150 gives Bob at exactly
		// that score, and nothing lies above 300.
		GC.ReportScore(200, Classic);
		GC.RetrieveFriendToBeatAndChallenge(Classic, 150);
		Assert.Equal("Ann", GC.GetFriendToBeat(160)._Alias);
		Assert.Equal("Bob", GC.GetFriendToBeat(150)._Alias);
		Assert.Null(GC.GetFriendToBeat(301));
		// Time attack has only Cid's 10, below 50, so there is no one to beat.
		GC.RetrieveFriendToBeatAndChallenge("CK2_TimeAttack", 50);
		Assert.Null(GC.GetFriendToBeat(50));
		// With the binding's data reset before the relaunch, classic friends come back from what
		// was saved, still skipping the player at 201.
		Runtime.Pause(true);
		GameCenterBinding.Reset();
		Relaunch(); Levels.Run(1f);
		GC.RetrieveFriendToBeatAndChallenge(Classic, 150);
		Assert.Equal("Ann", GC.GetFriendToBeat(201)._Alias);
		Assert.Equal(150, GC.GetFriendToBeat(100)._Value);
		NoErrors();
	}

	// Whether a new game-over screen of the classic level shows the challenge button.
	static bool ChallengeShown()
	{
		// A fresh game-over instance shows the button state that current settings produce; it is
		// destroyed at once so it leaves nothing in the scene.
		GameObject g = (GameObject)Object.Instantiate(GameStatusNormal.instance.GameOver);
		bool shown = g.GetComponent<GameOver>().ChallengeFriends.activeInHierarchy;
		Object.DestroyImmediate(g);
		return shown;
	}

	[Fact]
	public void GameCenterChallengeIsSentOneAndAHalfSecondsAfterTheTapOnOS7()
	{
		// With OS 7 settings, the tap logs its analytics event but sends nothing at first; 1.6 s
		// later the challenge with score 120 goes to all three friends.
		iPhoneSettings.systemVersion = "7.0";
		SystemInfo.operatingSystem = "iPhone OS 7.0.3";
		Friends();
		Photo(Me, 64);
		GameOver over = ClassicGameOver();
		Assert.True(over.ChallengeFriends.activeInHierarchy);
		Assert.True(Levels.Tap(over.ChallengeFriends));
		Assert.Contains("event: Button pressed: Challenge Friends", FlurryAnalytics.Events);
		Assert.Equal(0, Challenges());
		Levels.Run(1.6f);
		Assert.Contains("score challenge 120 on CK2_ClassicMode to [" + Ann + ", " + Bob + ", " + Cid + "]: ", GameCenterBinding.Shown);
		NoErrors();
	}

	[Fact]
	public void GameCenterChallengeBeforeOS7AsksAndSendsOnceOnYes()
	{
		// Without those settings, the tap brings up a yes/cancel alert after the delay.
		GameOver over = ClassicGameOver();
		Levels.Tap(over.ChallengeFriends);
		Levels.Run(1.6f);
		Assert.Equal("alert \"CHALLENGE\": " + Text("ID_SYS_001") + " [YES, CANCEL]", EtceteraBinding.Shown.Last());
		// The first answer sends nothing; the second sends one challenge, and repeating it sends
		// no more.
		EtceteraManager.AnswerAlert(Text("ID_SYS_005"));
		Assert.Equal(0, Challenges());
		EtceteraManager.AnswerAlert(Text("ID_SYS_008"));
		EtceteraManager.AnswerAlert(Text("ID_SYS_008"));
		Assert.Equal(1, Challenges());
		Assert.Equal("alert \"CHALLENGE\": " + Text("ID_SYS_002") + " [OK]", EtceteraBinding.Shown.Last());
		Assert.Contains("event: Challenged Friends: CK2_ClassicMode", FlurryAnalytics.Events);
		// After challenging at 120, the button stays hidden until the best rises to 121.
		Assert.False(ChallengeShown());
		GameStatusNormal.instance.HighScore_Local = 121;
		Assert.True(ChallengeShown());
		NoErrors();
	}

	[Fact]
	public void GameCenterChallengeButtonShowsOnlyForANewBestSignedInAndOnline()
	{
		GameOver first = ClassicGameOver();
		Assert.True(first.ChallengeFriends.activeInHierarchy);
		// A stored Challenge_ mark hides the button unless the best, 120, is above it: 120 hides
		// it and 119 shows it. Going offline or signed out hides it too.
		PlayerPrefs.SetInt("Challenge_" + Classic, 120);
		Assert.False(ChallengeShown());
		PlayerPrefs.SetInt("Challenge_" + Classic, 119);
		Assert.True(ChallengeShown());
		Application.internetReachability = NetworkReachability.NotReachable;
		Assert.False(ChallengeShown());
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		GameCenterBinding.Reset();
		Assert.False(ChallengeShown());
		NoErrors();
	}

	[Fact]
	public void GameCenterOsVersionChecksAnswerNoWhenUnreadable()
	{
		// 6.0 and 10 pass the challenge version check, while 5.1 and an unreadable version fail
		// it.
		foreach (string v in new[] { "6.0", "10" })
		{
			iPhoneSettings.systemVersion = v;
			Assert.True(TGameCenterWrapper.CanSendChallengeOsVersion(), v);
		}
		foreach (string v in new[] { "5.1", "beta" })
		{
			iPhoneSettings.systemVersion = v;
			Assert.False(TGameCenterWrapper.CanSendChallengeOsVersion(), v);
		}
		SystemInfo.operatingSystem = "iPhone OS 7.0.3";
		Assert.True(TGameCenterWrapper.IsMinOSVersion(7f));
		SystemInfo.operatingSystem = "iPhone OS 6.1.4";
		Assert.False(TGameCenterWrapper.IsMinOSVersion(7f));
		// An operating system string with no version, or a non-numeric one, answers false; the
		// last case logs an error, which is why NoErrors is not called.
		SystemInfo.operatingSystem = "iPhone OS";
		Assert.False(TGameCenterWrapper.IsMinOSVersion(7f));
		SystemInfo.operatingSystem = "iPhone OS seven";
		Assert.False(TGameCenterWrapper.IsMinOSVersion(7f));
		Assert.StartsWith("Error: ", Debug.Messages.Last());
	}

	[Fact]
	public void GameCenterCanSubmitDataAlertsOfflineAndSignedOut()
	{
		Boot(false);
		Application.internetReachability = NetworkReachability.NotReachable;
		// With alerts asked for, offline shows the no-connection alert and signed out the login
		// alert; passing false adds no alert, so only 2 are shown in all.
		Assert.False(TGameCenterWrapper.CanSubmitData(true));
		Assert.Equal("alert \"Error!\": No internet connection! [OK]", EtceteraBinding.Shown.Last());
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Assert.False(TGameCenterWrapper.CanSubmitData(true));
		Assert.Equal("alert \"Error!\": Please login to Game Center! [OK]", EtceteraBinding.Shown.Last());
		Assert.False(TGameCenterWrapper.CanSubmitData(false));
		Levels.Run(1f);
		Assert.True(TGameCenterWrapper.CanSubmitData(true));
		Assert.Equal(2, EtceteraBinding.Shown.Count);
		NoErrors();
	}

	[Fact]
	public void GameCenterOldWrapperChallengesOnlyFriendsBelowTheScore()
	{
		Load(0);
		Friends();
		Photo(Me, 64); Photo(Ann, 64);
		PlayerPrefs.SetString("SelectedBoard", Classic);
		GameCenterWrapper w = GameCenterWrapper.instance;
		// Before sign-in the older wrapper's checkGCLogged shows an alert and answers false.
		Assert.False(w.checkGCLogged());
		Assert.Equal("alert \"" + Text("ID_SYS_010") + "\": " + Text("ID_SYS_004") + " [" + Text("ID_SYS_005") + "]", EtceteraBinding.Shown.Last());
		Levels.Run(1f);
		Assert.True(w.checkGCLogged());
		Assert.Equal(64, w.GetPlayerPhoto(Ann).width);
		Assert.Equal("Bob", w.GetHiscoreToBeat(100).alias);
		Assert.Equal("Ann", w.GetHiscoreToBeat(150).alias);
		// The challenge with 200 goes only to friends below it, Bob and Cid, not Ann at 300, and
		// stores 200 as the board's challenge mark.
		w.challengeFriends(200, 0, Classic, "beat me");
		Assert.Equal("score challenge 200 on CK2_ClassicMode to [" + Bob + ", " + Cid + "]: beat me", GameCenterBinding.Shown.Last());
		Assert.Equal(200, PlayerPrefs.GetInt("Challenge_" + Classic));
		// After a relaunch, friends come back from the GC_Friends XML in prefs, with the accented
		// alias kept.
		Relaunch();
		w = GameCenterWrapper.instance;
		w.ResetHiscores();
		Assert.Equal("Bob", w.GetHiscoreToBeat(100).alias);
		List<GCFriend> saved = (List<GCFriend>)GameCenterWrapper.GetObject("GC_Friends", typeof(List<GCFriend>));
		Assert.Equal(3, saved.Count);
		Assert.Equal("Cíd", saved.Find(f => f.id == Cid).alias);
		NoErrors();
	}

	[Fact]
	public void GameCenterOldWrapperDropsUnreadableXmlAndReReportsLostAchievements()
	{
		// A truncated GC_Friends value cannot be read and is removed on load.
		PlayerPrefs.SetString("GC_Friends", "<List");
		GameCenterWrapper.SetObject("AchievementsCompleted", new List<string> { "CK2_H03" });
		PlayerPrefs.SetString("GC_PlayerID", Me);
		Load(0);
		Assert.False(PlayerPrefs.HasKey("GC_Friends"));
		Levels.Run(1f);
		// CK2_H03 is listed as completed locally but reported at 40, so getAchievements reports it
		// again at 100; setting the list to null deletes its key.
		GameCenterBinding.reportAchievement("CK2_H03", 40f);
		GameCenterWrapper.instance.getAchievements();
		Assert.Equal(100f, Achieved()["CK2_H03"]);
		GameCenterWrapper.SetObject("AchievementsCompleted", null);
		Assert.False(PlayerPrefs.HasKey("AchievementsCompleted"));
		NoErrors();
	}

	[Fact]
	public void GameCenterAchievementsCountCansBoxesAndWallThenBall()
	{
		// The can counter, seeded at 1000, is saved on leaving the level, and CK2_H03 then reads
		// 50; at 1999 one more can completes it.
		PlayerPrefs.SetInt("AchCansHit", 1000);
		Load(0, 3f);
		Load(3, 1f);
		Assert.Equal(1000, Achievements.instance.CansHit);
		Levels.ThrowAt(Object.FindObjectOfType<Puszka>().gameObject);
		Levels.Run(2f);
		int cans = Achievements.instance.CansHit;
		Assert.True(cans > 1000);
		Load(1);
		Assert.Equal(cans, PlayerPrefs.GetInt("AchCansHit"));
		Assert.Equal(50f, Achieved()["CK2_H03"]);

		// With seven box hits already saved, the AdsCK3 menu button completes CK2_S02.
		PlayerPrefs.SetInt("AchBoxHit", 7);
		GameStatusMENU.instance.onButton(MenuButton.eButtons.AdsCK3);
		Assert.Equal(100f, Achieved()["CK2_S02"]);

		Achievements.instance.CansHit = 1999;
		Load(3, 1f);
		Levels.ThrowAt(Object.FindObjectOfType<Puszka>().gameObject);
		Levels.Run(2f);
		Assert.Equal(100f, Achieved()["CK2_H03"]);

		// A ball spawned on a wall-tagged object, then a second ball on the first, completes
		// Ck2_E01.
		GameObject ball = Object.FindObjectOfType<SwipeControl>().Bullet;
		GameObject wall = new GameObject("Sciana");
		wall.AddComponent<BoxCollider>();
		wall.tag = "wall";
		wall.transform.position = new Vector3(0f, 30f, 30f);
		GameObject firstBall = (GameObject)Object.Instantiate(ball, wall.transform.position, Quaternion.identity);
		Levels.Step();
		Object.Instantiate(ball, firstBall.transform.position, Quaternion.identity);
		Levels.Step();
		Assert.Equal(100f, Achieved()["Ck2_E01"]);
		NoErrors();
	}
}
