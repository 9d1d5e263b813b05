/*
 * Checks the services the boot level (level 0) sets up: alerts, pushes and photo-album saving
 * through EtceteraWrapper and EtceteraManager, analytics events recorded in
 * FlurryAnalytics.Events, SecurePrefs and PlayerPrefsWrapper storage, SHA1 hashing, and Util's
 * maths, finders and time helpers. Tests that need scene objects load level 0 first; the prefs,
 * hashing and time tests run without a level. Results are read back from recorded lists such as
 * EtceteraBinding.Shown and Debug.Messages, so each check on Last() relies on the call just before
 * it being the latest to write there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TemplateValsanix;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Services: the Etcetera and analytics wrappers kept by the boot level, secure prefs, SHA1, Util.
public class ServicesTests : GameTest
{
	[Fact]
	public void ServicesEtceteraAlertsAnswersCountryAndAlbum()
	{
		Load(0);
		EtceteraWrapper.showAlertWithTitleMessageAndButtons("Quit?", "Sure?", new[] { "Yes", "No" });
		// The alert is recorded as a single string: title in quotes, message, then buttons in
		// brackets.
		Assert.Equal("alert \"Quit?\": Sure? [Yes, No]", EtceteraBinding.Shown.Last());
		List<string> answers = new List<string>();
		Action<string> d = answers.Add;
		// The delegate is removed before the second answer, so it receives only the first.
		EtceteraWrapper.AddAlertDelegate(d);
		EtceteraManager.AnswerAlert("Yes");
		EtceteraWrapper.RemoveAlertDelegate(d);
		EtceteraManager.AnswerAlert("No");
		Assert.Equal(new[] { "Yes" }, answers);
		Assert.Equal(RegionInfo.CurrentRegion.TwoLetterISORegionName, EtceteraWrapper.GetCountryCode());
		// A unique temporary PNG name keeps runs from colliding; the save copies the file into
		// PhotoAlbumFolder under the same name.
		string file = Path.Combine(Path.GetTempPath(), "ck2-album-" + Guid.NewGuid().ToString("N") + ".png");
		File.WriteAllBytes(file, new Texture2D(8, 8).EncodeToPNG());
		EtceteraWrapper.saveImageToPhotoAlbum(file, Path.GetFileName(file), "CK2");
		Assert.True(File.Exists(Path.Combine(EtceteraBinding.PhotoAlbumFolder, Path.GetFileName(file))));
		NoErrors();
	}

	[Fact]
	public void ServicesPushAtLaunchAndWhileRunningOpenTheNews()
	{
		IDictionary atLaunch = null;
		Action<IDictionary> h = p => atLaunch = p;
		// The launch handler is subscribed before Load so it is in place when the notification
		// arrives, and it is removed right after.
		EtceteraWrapper.EventRemoteNotifcationReceivedAtLaunch += h;
		Load(0);
		Hashtable push = new Hashtable { { "alert", "New levels!" } };
		EtceteraManager.ReceiveRemoteNotificationAtLaunch(push);
		EtceteraWrapper.EventRemoteNotifcationReceivedAtLaunch -= h;
		Assert.Same(push, atLaunch);
		Assert.Equal(1, PlayerPrefs.GetInt("ShowNewsOnStart"));
		EtceteraManager.UrbanAirshipRegistrationSucceeded();
		Assert.Contains("event: DidRegisterToUA", FlurryAnalytics.Events);

		// Clearing the flag and running 3 s leaves the news animation at its start, so a later
		// jump to its end can come only from the push received while running.
		PlayerPrefs.DeleteKey("ShowNewsOnStart");
		Levels.Run(3f);
		AnimationState news = GameStatusMENU.instance.NewsCameraHandler.animation["MenuNews"];
		Assert.Equal(0f, news.normalizedTime);
		EtceteraManager.ReceiveRemoteNotification(push);
		Assert.Equal(1, PlayerPrefs.GetInt("ShowNewsOnStart"));
		Levels.Run(1.5f);
		Assert.Equal(1f, news.normalizedTime);
		// Once the news animation has played, the flag is back to 0.
		Assert.Equal(0, PlayerPrefs.GetInt("ShowNewsOnStart"));
		NoErrors();
	}

	[Fact]
	public void ServicesScreenShotGoesToThePhotoAlbum()
	{
		Load(0);
		// Renders at 64 by 48 with depth 24, and the camera's target texture is null again
		// afterwards.
		Texture2D shot = Util.GetScreenShot(Camera.main, 64, 48, 24);
		Assert.Null(Camera.main.targetTexture);
		string name = "shot-" + Guid.NewGuid().ToString("N") + ".png";
		Util.SaveTextureToPhotoAlbum(name, shot, "CK2");
		Texture2D saved = new Texture2D(1, 1);
		saved.LoadImage(File.ReadAllBytes(Path.Combine(EtceteraBinding.PhotoAlbumFolder, name)));
		Assert.Equal(new[] { 64, 48 }, new[] { saved.width, saved.height });
		// The image lands in the album and no copy is left under the master path.
		Assert.False(File.Exists(Util.GetMasterPath() + name));
		Assert.Equal("alert \"Success!\": Image added to phone's gallery. [OK]", EtceteraBinding.Shown.Last());
		// A name under a folder that does not exist makes the save fail, which shows the error
		// alert instead.
		Util.SaveTextureToPhotoAlbum("no-such-folder/" + name, shot, "CK2");
		Assert.Equal("alert \"Error!\": Could not save picture! [OK]", EtceteraBinding.Shown.Last());
	}

	[Fact]
	public void ServicesAnalyticsLogTheFreshInstallOnceAndReturns()
	{
		Load(0);
		// A first launch logs these six events in this order, ending with the device, build and
		// patch details.
		Assert.Equal(new[] { "session started (YOUR_FLURRY_IOS_API_KEY)", "event: Game started", "event: Fresh install",
			"event: device: iPad2Gen, not verified", "event: build: 1.06, not verified", "event: patched: not verified" }, FlurryAnalytics.Events);
		Runtime.Pause(true);
		Runtime.Pause(false);
		Assert.Equal("event: Return from pause", FlurryAnalytics.Events.Last());
		FlurryAnalytics.Events.Clear();
		// Relaunch keeps prefs, so neither the fresh-install event nor the install details are
		// logged again.
		Relaunch();
		Assert.Equal(new[] { "session started (YOUR_FLURRY_IOS_API_KEY)", "event: Game started" }, FlurryAnalytics.Events);
		FlurryWrapper.startSession("ios-key", "android-key");
		FlurryWrapper.logEvent("Level", true);
		FlurryWrapper.endTimedEvent("Level");
		FlurryWrapper.endTimedEvent("Level", new Dictionary<string, string> { { "score", "5" } });
		// Skip(2) drops the two events from the relaunch, leaving only those from the calls made
		// here.
		Assert.Equal(new[] { "session started (ios-key)", "timed event: Level", "end timed event: Level", "end timed event: Level {score=5}" },
			FlurryAnalytics.Events.Skip(2));
		NoErrors();
	}

	[Fact]
	public void ServicesAnalyticsLeaveTheInstallDetailsForAnOnlineLaunch()
	{
		// When the first launch is offline, the fresh-install event is held back and logged once
		// on the next launch that has a connection.
		Application.internetReachability = NetworkReachability.NotReachable;
		Load(0);
		Assert.DoesNotContain("event: Fresh install", FlurryAnalytics.Events);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Relaunch();
		Assert.Single(FlurryAnalytics.Events, "event: Fresh install");
		NoErrors();
	}

	[Fact]
	public void ServicesSecurePrefsRoundTripUnderEncodedNames()
	{
		// Values written through either class come back through the other, while PlayerPrefs holds
		// no key under the plain names, because secure keys are stored under encoded names.
		SecurePrefs.SetInt("Lives", -3);
		SecurePrefs.SetFloat("Speed", 1.5f);
		PlayerPrefsWrapper.SetStringSecure("Name", "Ann Smith");
		Assert.Equal(-3, PlayerPrefsWrapper.GetIntSecure("Lives"));
		Assert.Equal(1.5f, SecurePrefs.GetFloat("Speed", 0f));
		Assert.Equal("Ann Smith", SecurePrefs.GetString("Name", ""));
		Assert.False(PlayerPrefs.HasKey("Lives") || PlayerPrefs.HasKey("Speed") || PlayerPrefs.HasKey("Name"));
		Assert.True(PlayerPrefsWrapper.HasKeySecure("Lives"));
		// Missing keys return the given default.
		Assert.Equal(7, SecurePrefs.GetInt("Missing", 7));
		Assert.Equal("-", SecurePrefs.GetString("Missing", "-"));
		PlayerPrefsWrapper.DeleteKeySecure("Lives");
		Assert.False(SecurePrefs.HasKey("Lives"));
		Assert.Equal(7, SecurePrefs.GetInt("Lives", 7));
		// The wrapper's plain SetFloat writes under the plain name, which PlayerPrefs reads
		// directly.
		PlayerPrefsWrapper.SetFloat("Plain", 2.5f);
		Assert.Equal(2.5f, PlayerPrefs.GetFloat("Plain", 0f));
		NoErrors();
	}

	[Fact]
	public void ServicesSecurePrefsDefaultOnBadValuesAndConvertKeys()
	{
		SecurePrefs.SetString("Score", "lots");
		// A stored string that doesn't parse as an int returns the default and logs an error.
		Assert.Equal(5, SecurePrefs.GetInt("Score", 5));
		Assert.StartsWith("Error: PlayerPrefsWrapper", Debug.Messages.Last());
		Assert.Equal(0.5f, SecurePrefs.GetFloat("Score", 0.5f));
		PlayerPrefs.SetInt("Old", 12);
		// Converting to encrypted returns the value, removes the plain key, and makes the value
		// readable through SecurePrefs.
		Assert.Equal(12, SecurePrefs.FromUnencrypredToEncrypted("Old", SecurePrefs.KeyType.Int));
		Assert.False(PlayerPrefs.HasKey("Old"));
		Assert.Equal(12, SecurePrefs.GetInt("Old", 0));
		// Converting back reverses this: HasKey with true finds the plain key while the encoded
		// one is gone.
		Assert.Equal(12, SecurePrefs.FromEncryptedToUnencrypted("Old", SecurePrefs.KeyType.Int));
		Assert.Equal(12, PlayerPrefs.GetInt("Old"));
		Assert.False(SecurePrefs.HasKey("Old"));
		Assert.True(SecurePrefs.HasKey("Old", true));
		// Converting a key that doesn't exist returns null.
		Assert.Null(SecurePrefs.FromEncryptedToUnencrypted("None", SecurePrefs.KeyType.Int));
		// SecurePrefs.DeleteKey also removes the plain key left by the conversion.
		SecurePrefs.DeleteKey("Old");
		Assert.False(PlayerPrefs.HasKey("Old"));
	}

	[Fact]
	public void ServicesSha1HashesUtf8AndSaltsHash()
	{
		Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", SHA1.HashPure("abc"));
		string text = "zażółć";
		// For non-ASCII text, HashPure matches .NET's SHA-1 over the UTF-8 bytes, written as
		// lowercase hex.
		Assert.Equal(Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant(), SHA1.HashPure(text));
		// Hash salts its input: it still gives 40 lowercase hex digits, differs from the unsalted
		// digest, and is the same on every call.
		string salted = SHA1.Hash("abc");
		Assert.Matches("^[0-9a-f]{40}$", salted);
		Assert.NotEqual(SHA1.HashPure("abc"), salted);
		Assert.Equal(salted, SHA1.Hash("abc"));
	}

	[Fact]
	public void ServicesUtilMathsAndFinders()
	{
		// Angle is signed: right of forward gives +90 and left gives -90, compared to 3 decimal
		// places.
		Assert.Equal(90f, Util.Angle(Vector3.forward, Vector3.right), 3);
		Assert.Equal(-90f, Util.Angle(Vector3.forward, Vector3.left), 3);
		// A difference of 0.05 is within a tolerance of 0.1; a difference of 0.2 is not.
		Assert.True(Util.Approximately(1f, 1.05f, 0.1f));
		Assert.False(Util.Approximately(1f, 1.2f, 0.1f));
		// 2 + (4 - 2) * 0.25 = 2.5.
		Assert.Equal(2.5f, Util.Lerp(2f, 4f, 0.25f));
		// Slerp halfway from 0 to 10 gives about 7.0711, not the 5 that Lerp would give.
		Assert.Equal(7.0711f, Util.Slerp(0f, 10f, 0.5f), 3);
		Load(0);
		Assert.Equal("TitleScreen", Util.Find("TitleScreen").name);
		// The finders throw instead of returning null: Find throws Exception, and the type and tag
		// finders throw MissingComponentException.
		Assert.Throws<Exception>(() => Util.Find("Nothing"));
		Assert.IsType<Camera>(Util.FindObjectOfType(typeof(Camera)));
		Assert.Throws<MissingComponentException>(() => Util.FindObjectOfType(typeof(GameOver)));
		Assert.Equal("MainCamera", Util.FindGameObjectWithTag("MainCamera").tag);
		Assert.Throws<MissingComponentException>(() => Util.FindGameObjectWithTag("ball"));
	}

	[Fact]
	public void ServicesUtilTimesAndMasterPath()
	{
		Util.SaveTime("Quit", DateTime.Now.AddHours(-2));
		// A time saved two hours ago reads back as about two hours passed.
		Assert.InRange(Util.GetPassedTimeSinceLastTime("Quit").TotalHours, 1.99, 2.01);
		// A key that was never saved gives about zero elapsed time.
		Assert.InRange(Util.GetPassedTimeSinceLastTime("Never").TotalSeconds, 0, 1);
		Util.SaveTime("Sale", DateTime.Now.AddDays(3));
		Assert.InRange(Util.GetTimeToDate("Sale", "").TotalDays, 2.99, 3.01);
		// With no saved key, GetTimeToDate parses the fallback string, written here in en-US
		// format, giving about one day.
		Assert.InRange(Util.GetTimeToDate("NoSale", DateTime.Now.AddDays(1).ToString(new CultureInfo("en-US"))).TotalDays, 0.99, 1.01);
		PlayerPrefs.SetString("Quit", "last week");
		// An unparsable stored or fallback value returns TimeSpan.Zero and logs a warning.
		Assert.Equal(TimeSpan.Zero, Util.GetPassedTimeSinceLastTime("Quit"));
		Assert.StartsWith("Warning: ", Debug.Messages.Last());
		Assert.Equal(TimeSpan.Zero, Util.GetTimeToDate("NoSale", "soon"));
		Assert.StartsWith("Warning: ", Debug.Messages.Last());
		// The master path is the Documents folder two levels above dataPath, with forward slashes
		// and a trailing slash.
		string root = Path.GetDirectoryName(Path.GetDirectoryName(Application.dataPath)).Replace('\\', '/');
		Assert.Equal(root + "/Documents/", Util.GetMasterPath());
	}
}
