/*
 * Drives the game from its loader level into the menu (level 1) and checks what the menu does: a
 * can knocked by a thrown ball opens a mode or an ad page, buttons show boards, help and news, the
 * news board loads its files and reacts to notifications, and the title and fader animate. Boot
 * checks the loader alone. The other classes derive from MenuTest, whose ToMenu must run first
 * because it loads level 0, steps until level 1 is up and keeps the menu instance in M for the
 * other helpers. Tests advance by stepping frames through Levels. They assert on lists such as
 * EtceteraBinding.Shown, FlurryAnalytics.Events and Application.OpenedURLs, which record what the
 * game asked to show, log or open.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using B = MenuButton.eButtons;

public class Boot : GameTest
{
	[Fact]
	public void LoaderSignsInOpensMenuAndGoes()
	{
		// Scores are set before the load so the next assertion can show that loading level 0
		// resets them.
		GameStatusNormal.Points = 120; GameStatusNormal.Level = 4; GameStatusNormal.Bonus = 3;
		Load(0);
		Assert.False(GameCenterBinding.isPlayerAuthenticated());
		// The values set above (120 points, level 4, bonus 3) become 0 points, level 0 and bonus
		// 1, with 5 balls.
		Assert.Equal(new[] { 5, 0, 0, 1 }, new[] { GameStatusNormal.BallsNo, GameStatusNormal.Points, GameStatusNormal.Level, GameStatusNormal.Bonus });
		// Steps at most 1500 frames waiting for the loader to switch to level 1; the assertion
		// after the loop fails if it never does.
		for (int i = 0; i < 1500 && Application.loadedLevel != 1; i++) Levels.Step();
		Assert.Equal(1, Application.loadedLevel);
		// Sign-in happens during those frames, since it was false straight after the load.
		Assert.True(GameCenterBinding.isPlayerAuthenticated());
		Levels.Run(2f);
		Assert.Null(Object.FindObjectOfType<Loader>());
		Assert.NotNull(GameStatusMENU.instance);
		NoErrors();
	}
}

// The menu, reached from level 0 through Loader as on the device.
public abstract class MenuTest : GameTest
{
	/// <summary>
	/// Set only by ToMenu and null before it; tests that reload the menu must read
	/// GameStatusMENU.instance again.
	/// </summary>
	protected GameStatusMENU M;

	/// <summary>
	/// atLaunch runs right after level 0 loads, before any frame, so it acts as an event at launch.
	/// news runs once level 1 is up but before the half second of frames, so addresses it sets on
	/// IMG_serwer are in place for the menu's later frames.
	/// </summary>
	protected void ToMenu(Action<IMG_serwer> news = null, Action atLaunch = null)
	{
		Load(0);
		if (atLaunch != null) atLaunch();
		for (int i = 0; i < 1500 && Application.loadedLevel != 1; i++) Levels.Step();
		if (news != null) news(IMG_serwer.instance);
		Levels.Run(0.5f);
		M = GameStatusMENU.instance;
	}

	/// <summary>
	/// Cans are found by name, for example B.Normal gives "Can Normal"; the result is null if no
	/// such object exists.
	/// </summary>
	protected static GameObject Can(B b) { return GameObject.Find("Can " + b); }

	// Runs until the level changes (or max seconds), returning the fader's last alpha in the menu.
	protected float RunToLoad(float max)
	{
		float alpha = 0f;
		// Each step counts as one sixtieth of a second, so max 5 allows up to 300 steps.
		for (int i = 0; i < max * 60 && Application.loadedLevel == 1; i++)
		{
			// M is tested with Unity's object truth check, which turns false once the menu is
			// destroyed by the level change. The alpha is only read while the fader is active.
			if (M && M.Fader.activeSelf) alpha = M.Fader.renderer.material.GetColor("_Color").a;
			Levels.Step();
		}
		return alpha;
	}

	// Steps frames until cond holds, giving the downloads (on other threads) real time too.
	protected static void Until(Func<bool> cond, float max = 10f)
	{
		// The short sleep lets download threads make progress in real time between frames.
		// Reaching max does not fail; the caller's assertions do.
		for (int i = 0; i < max * 60 && !cond(); i++) { Levels.Step(); System.Threading.Thread.Sleep(2); }
		// One more frame always runs, so whatever the game does in the frame after cond first
		// holds is also seen.
		Levels.Step();
	}

	protected static GameObject NewsBoard() { return IMG_serwer.instance.gameObject; }
	/// <summary>
	/// Waits until both the picture and a nonzero version have arrived, within Until's default 10
	/// seconds.
	/// </summary>
	protected static void Downloaded() { Until(() => NewsBoard().renderer.material.mainTexture != null && IMG_serwer.instance.version != 0); }

	protected static string Text(string id) { return LocalizationManager.singleton.GetText(id); }
}

public class MenuModes : MenuTest
{
	/// <summary>
	/// Each row gives the can, the level it must load, the board stored as SelectedBoard, the event
	/// suffix and its bit in Achievements.BoxHit. For example, Practice loads level 2 and sets bit
	/// 1, which makes BoxHit 2.
	/// </summary>
	[Theory]
	[InlineData(B.Normal, 3, "CK2_ClassicMode", "Normal", 0)]
	[InlineData(B.Practice, 2, "CK2_TargetMode", "Practice", 1)]
	[InlineData(B.NinjaMode, 4, "CK2_TimeAttack", "NinjaMode", 2)]
	[InlineData(B.AdsCK3, 5, "CK2_Minigame", "CK3 Minigame", 3)]
	public void KnockedCanOpensItsMode(B can, int level, string board, string ev, int bit)
	{
		ToMenu();
		// A friend score on the mode's board makes Ann the first friend to beat once the mode is
		// chosen.
		GameCenterBinding.AddPlayerScore("G:2", "Ann", board, 900);
		Levels.Run(2f);
		Assert.True(Levels.ThrowAt(Can(can)).Hits);
		Until(() => FlurryAnalytics.Events.Contains("event: New game: " + ev));
		Assert.Equal(board, PlayerPrefs.GetString("SelectedBoard"));
		// Exact equality means only this can's bit is set, for example NinjaMode gives 1 << 2 = 4.
		Assert.Equal(1 << bit, Achievements.BoxHit);
		Assert.Equal("Ann", TSingleton<TGameCenterWrapper>.singleton.GetFriendToBeat(0)._Alias);
		// The fader must have reached over 0.9 alpha before the level switched.
		Assert.True(RunToLoad(5f) > 0.9f);
		Assert.Equal(level, Application.loadedLevel);
		NoErrors();
	}

	[Fact]
	public void SecondCanFallingMeanwhileDoesNothing()
	{
		ToMenu();
		Levels.Run(2f);
		Levels.ThrowAt(Can(B.Normal));
		Until(() => FlurryAnalytics.Events.Exists(e => e.Contains("New game")));
		// Moves a second can far below the stage while the first mode is starting, so it counts as
		// fallen. The assertions then check that level 3 still loads, no page opens and only one
		// "New game" event is logged.
		Can(B.AdsIDPage).transform.position = new Vector3(3.5f, -16f, 0f);
		RunToLoad(5f);
		Assert.Equal(3, Application.loadedLevel);
		Assert.Empty(EtceteraBinding.Shown);
		Assert.Single(FlurryAnalytics.Events, e => e.Contains("New game"));
	}

	[Fact]
	public void PressAboveBottomFifthThrowsNothing()
	{
		ToMenu();
		Levels.Run(2f);
		// Screen y counts from the bottom, so 0.25 of the height starts above the bottom fifth and
		// throws nothing.
		Levels.Swipe(new Vector2(512f, 0.25f * Screen.height), new Vector2(512f, 0.8f * Screen.height));
		Levels.Run(1f);
		Assert.Null(GameObject.Find("Ball(Clone)"));
		// No frames run after this swipe, so the ball must appear during the swipe itself, which
		// starts at 0.1 of the height.
		Levels.Swipe(new Vector2(512f, 0.1f * Screen.height), new Vector2(512f, 0.8f * Screen.height));
		Assert.NotNull(GameObject.Find("Ball(Clone)"));
	}
}

public class MenuAds : MenuTest
{
	/// <summary>
	/// The pages the random ad can may open; the assertion at 139 accepts any one of them.
	/// </summary>
	static readonly string[] RandomAdPages = {
		"http://itunes.apple.com/us/app/iquarium-hd-free/id486736110?mt=8",
		"http://itunes.apple.com/us/app/sailboat-championship-pro-hd/id364580591?mt=8",
		"http://itunes.apple.com/us/app/lets-create!-pottery-hd-lite/id397756644?mt=8",
		"http://itunes.apple.com/us/app/jelly-defense/id436134867?mt=8" };

	[Fact]
	public void AdCanOpensItsPageThenFreesMenuForRandomAd()
	{
		ToMenu();
		Levels.Run(2f);
		Assert.True(Levels.ThrowAt(Can(B.AdsIDPage)).Hits);
		Until(() => EtceteraBinding.Shown.Count > 0);
		Assert.Equal(new[] { "web page http://www.example-studio.example/MoreGames" }, EtceteraBinding.Shown);
		// Two more seconds pass before the next throw, so the menu can accept another can after
		// the first page.
		Levels.Run(2f);
		Assert.True(Levels.ThrowAt(Can(B.AdsRandom)).Hits);
		Until(() => Application.OpenedURLs.Count > 0);
		Assert.Single(Application.OpenedURLs);
		Assert.Contains(Application.OpenedURLs[0], RandomAdPages);
		// Opening a URL leaves the menu loaded.
		Assert.Equal(1, Application.loadedLevel);
		NoErrors();
	}
}

public class MenuButtons : MenuTest
{
	[Fact]
	public void GameCenterButtonsShowBoardsAndAchievements()
	{
		ToMenu();
		Levels.Tap(M.ButtonHighscores);
		Levels.Run(0.5f);
		// Highscores shows the all-time board of the classic mode.
		Assert.Contains("leaderboard CK2_ClassicMode (AllTime)", GameCenterBinding.Shown);
		Levels.Tap(M.ButtonAchievements);
		GameCenterBinding.Reset(); // signed out before the button acts: it signs in first
		Levels.Run(0.5f);
		Assert.True(GameCenterBinding.isPlayerAuthenticated());
		Assert.Contains("achievements", GameCenterBinding.Shown);
		NoErrors();
	}

	[Fact]
	public void HelpAndNewsViews()
	{
		ToMenu();
		Levels.Tap(M.ButtonHelp);
		Levels.Run(0.5f);
		Assert.Contains("web page http://www.example-studio.example/CanKnockdown2/help.html", EtceteraBinding.Shown);
		Levels.Tap(M.ButtonNews);
		Levels.Run(1f);
		// Opening news blocks the menu through CommonStatus and plays the MenuNews animation to
		// its end. Closing plays it back to 0 and lifts the block.
		Assert.True(CommonStatus.instance.block);
		Assert.Equal(1f, M.NewsCameraHandler.animation["MenuNews"].normalizedTime);
		Downloaded();
		Levels.Tap(M.ButtonExitNews);
		Levels.Run(1f);
		Assert.False(CommonStatus.instance.block);
		Assert.Equal(0f, M.NewsCameraHandler.animation["MenuNews"].normalizedTime);
		// Closing news after the download stores the downloaded version, which also turns off the
		// new-news icon.
		Assert.Equal(2, PlayerPrefs.GetInt("NewsVersion"));
		Assert.False(M.IconNewsNew.activeSelf);
		NoErrors();
	}

	[Fact]
	public void OfflineHidesGameCenterAndAlerts()
	{
		ToMenu();
		// Reachability changes after the menu is up, and a tenth of a second is enough for the
		// Game Center buttons to hide.
		Application.internetReachability = NetworkReachability.NotReachable;
		Levels.Run(0.1f);
		Assert.False(M.ButtonHighscores.activeSelf || M.ButtonAchievements.activeSelf);
		Levels.Tap(M.ButtonHelp);
		Levels.Tap(M.ButtonNews);
		Levels.Run(0.5f);
		// The expected alert has an empty title, the message text and, in brackets, its button
		// text, both from localized ids.
		string alert = "alert \"\": " + Text("ID_SYS_011") + " [" + Text("ID_SYS_009") + "]";
		// Taps where the hidden Highscores and Google+ buttons sit do nothing.
		foreach (GameObject hidden in new[] { M.ButtonHighscores, M.ButtonGooglePlus })
		{
			// Screen position of the centre of each hidden button's collider, so the tap lands
			// where the button would be.
			Vector3 s = Camera.main.WorldToScreenPoint(hidden.collider.bounds.center);
			Levels.Tap(new Vector2(s.x, s.y));
		}
		Levels.Run(0.5f);
		// Exactly two alerts appear, one for Help and one for News, so the taps on hidden buttons
		// add none.
		Assert.Equal(new[] { alert, alert }, EtceteraBinding.Shown);
		Assert.DoesNotContain(Debug.Messages, m => m.StartsWith("Error"));
		Assert.False(CommonStatus.instance.block);
	}
}

public class MenuNews : MenuTest
{
	// Points the news board at files written here: a picture (if pic), a version and a link.
	static Action<IMG_serwer> Files(string version, string link, bool pic = true)
	{
		// Each call makes its own temporary directory, so tests do not share news files.
		string dir = Directory.CreateTempSubdirectory("menu-news").FullName;
		string picPath = Path.Combine(dir, "news.png"), verPath = Path.Combine(dir, "ver.txt"), lnkPath = Path.Combine(dir, "lnk.txt");
		// The 4×2 picture lets the test at 227 check the board's texture width of 4. With pic
		// false no picture file exists, so its download fails.
		if (pic) File.WriteAllBytes(picPath, new Texture2D(4, 2).EncodeToPNG());
		File.WriteAllText(verPath, version);
		File.WriteAllText(lnkPath, link);
		// The file addresses are assigned only when ToMenu invokes the returned action.
		return s => { s.PicAdress = new Uri(picPath).AbsoluteUri; s.VerAdress = new Uri(verPath).AbsoluteUri; s.LnkAdress = new Uri(lnkPath).AbsoluteUri; };
	}


	[Fact]
	public void NewNewsLightsIconAndTapOpensLink()
	{
		// With no stored version, a downloaded version of 7 counts as new and lights the icon.
		ToMenu(Files("7", "http://news.example/page.html"));
		Downloaded();
		Assert.True(M.IconNewsNew.activeSelf);
		Assert.Equal(4, NewsBoard().renderer.material.mainTexture.width);
		Levels.Tap(NewsBoard());
		Assert.Contains("web page http://news.example/page.html", EtceteraBinding.Shown);
		Assert.Contains("event: News launched", FlurryAnalytics.Events);
		NoErrors();
	}

	[Fact]
	public void StoredVersionLeavesIconOffAndAppStoreLinkOpensByURL()
	{
		PlayerPrefs.SetInt("NewsVersion", 7);
		// The stored 7 equals the downloaded 7, so the icon stays off. A link of this host opens
		// through Application.OpenURL rather than as a shown web page.
		ToMenu(Files("7", "http://itunes.apple.com/app/id1"));
		Downloaded();
		Assert.False(M.IconNewsNew.activeSelf);
		Levels.Tap(NewsBoard());
		Assert.Equal(new[] { "http://itunes.apple.com/app/id1" }, Application.OpenedURLs);
		NoErrors();
	}

	[Fact]
	public void FailedDownloadLeavesNoNews()
	{
		ToMenu(Files("8", "http://news.example/page.html", false));
		// Waits until the link has been read and a log message names the missing picture.
		Until(() => IMG_serwer.instance.linkAddress != null && Debug.Messages.Exists(m => m.Contains("news.png")));
		Assert.False(M.IconNewsNew.activeSelf);
		Levels.Tap(NewsBoard());
		// Without a picture, tapping the board opens nothing.
		Assert.Empty(EtceteraBinding.Shown);
	}

	[Fact]
	public void PushNotificationOpensNews()
	{
		ToMenu();
		// Even an empty notification table opens the news view, blocking the menu.
		EtceteraManager.ReceiveRemoteNotification(new System.Collections.Hashtable());
		Levels.Run(1f);
		Assert.True(CommonStatus.instance.block);
		Assert.Equal(1f, M.NewsCameraHandler.animation["MenuNews"].normalizedTime);
	}

	[Fact]
	public void PushAtLaunchOpensNewsOnceDownloaded()
	{
		// The notification arrives before any frame of level 0. The news view opens once the news
		// is available, and ShowNewsOnStart is cleared afterwards.
		ToMenu(null, () => EtceteraManager.ReceiveRemoteNotificationAtLaunch(new System.Collections.Hashtable()));
		Until(() => CommonStatus.instance.block);
		Assert.True(CommonStatus.instance.block);
		Assert.Equal(0, PlayerPrefs.GetInt("ShowNewsOnStart"));
	}
}

public class MenuTitle : MenuTest
{
	[Fact]
	public void TitleFadesOutAfterBoot()
	{
		ToMenu();
		// After ToMenu's half second, the title is partway through its fade and the fader stays
		// off on first entry.
		Assert.InRange(M.Title.color.a, 0.01f, 0.99f);
		Assert.False(M.Fader.activeSelf);
		Levels.Run(1f);
		Assert.False(M.Title.gameObject.activeSelf);
	}

	[Fact]
	public void BackToMenuFadesInWithoutTitle()
	{
		ToMenu();
		// Reloading level 1 from the menu counts as a return: no title, and the fader fades in
		// instead.
		Application.LoadLevel(1);
		Levels.Run(0.1f);
		// The reload makes a new menu, so M is read again.
		M = GameStatusMENU.instance;
		Assert.False(M.Title.gameObject.activeSelf);
		Assert.InRange(M.Fader.renderer.material.GetColor("_Color").a, 0.01f, 0.99f);
		Levels.Run(1f);
		Assert.False(M.Fader.activeSelf);
	}

	[Fact]
	public void TutorialArrowAfterTenSecondsUntilAThrow()
	{
		ToMenu();
		Levels.Run(4f);
		// No arrow exists after ToMenu's half second plus 4 seconds; 1.5 seconds later one does.
		Assert.Empty(Object.FindObjectsOfType<TutorialArrow>());
		Levels.Run(1.5f);
		Vector3 arrow = SwipeControlMENU.instance.GUICamera.WorldToScreenPoint(Object.FindObjectOfType<TutorialArrow>().transform.position);
		Vector3 ball = Camera.main.WorldToScreenPoint(SwipeControlMENU.instance.KulkaNaBlacie.transform.position);
		// The arrow, seen by the GUI camera, must lie within 1 pixel on screen of the ball seen by
		// the main camera. The message lists both points.
		Assert.True(new Vector3(arrow.x - ball.x, arrow.y - ball.y, 0f).magnitude < 1f, string.Join(" ", arrow.x, arrow.y, ball.x, ball.y));
		// A swipe from 0.1 to 0.3 of the height throws, starting inside the bottom fifth.
		Levels.Swipe(new Vector2(512f, 0.1f * Screen.height), new Vector2(512f, 0.3f * Screen.height));
		Levels.Run(8f);
		Assert.Single(Object.FindObjectsOfType<TutorialArrow>());
		NoErrors();
	}

	[Fact]
	public void ButtonsPopByMessages()
	{
		ToMenu();
		GameObject b = M.ButtonHelp;
		Vector3 full = b.transform.localScale;
		// Hide shrinks the button to zero scale and turns off its renderer. Push while it is
		// hidden leaves it at zero.
		b.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
		Levels.Run(1f);
		Assert.Equal(Vector3.zero, b.transform.localScale);
		Assert.False(b.renderer.enabled);
		b.SendMessage("Push", SendMessageOptions.DontRequireReceiver);
		Levels.Run(0.2f);
		Assert.Equal(Vector3.zero, b.transform.localScale);
		// ShowButtons on the menu turns the renderer back on at once and grows the button back to
		// its full scale within about a second.
		M.SendMessage("ShowButtons");
		Levels.Run(0.2f);
		Assert.True(b.renderer.enabled);
		Levels.Run(1f);
		Assert.Equal(full, b.transform.localScale);
		Levels.Tap(b);
		Levels.Run(0.1f);
		// A tap briefly shrinks the button, which then returns to full scale.
		Assert.True(b.transform.localScale.x < full.x);
		Levels.Run(1f);
		Assert.Equal(full, b.transform.localScale);
	}
}
