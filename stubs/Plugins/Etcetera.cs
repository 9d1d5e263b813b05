// Stand-in for the iOS Etcetera plugins (alerts, web pages, review request, photo album, locale, push, build checks): records and prints, the host answers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

public static class EtceteraBinding
{
	public static List<string> Shown = new List<string>();
	public static string PhotoAlbumFolder = Path.Combine(Path.GetTempPath(), "PhotoAlbum");

	public static void showAlertWithTitleMessageAndButtons(string title, string message, string[] buttons)
	{
		Show("alert \"" + title + "\": " + message + " [" + string.Join(", ", buttons) + "]");
	}

	public static void showAlertWithTitleMessageAndButton(string title, string message, string buttonTitle)
	{
		Show("alert \"" + title + "\": " + message + " [" + buttonTitle + "]");
	}

	public static void showWebPage(string url, bool showControls)
	{
		Show("web page " + url);
	}

	public static void askForReview(string title, string message, string appId)
	{
		Show("review request \"" + title + "\": " + message + " (app " + appId + ")");
	}

	public static void saveImageToPhotoAlbum(string path)
	{
		try
		{
			Directory.CreateDirectory(PhotoAlbumFolder);
			string copy = Path.Combine(PhotoAlbumFolder, Path.GetFileName(path));
			File.Copy(path, copy, true);
			Console.WriteLine("[Etcetera] image saved to the photo album: " + copy);
		}
		catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
		{
			Console.WriteLine("[Etcetera] image not saved to the photo album: " + e.Message);
		}
	}

	public static string localeObjectForKey(bool useAutoUpdatingLocale, string key)
	{
		if (key == "kCFLocaleCountryCodeKey")
			return RegionInfo.CurrentRegion.TwoLetterISORegionName;
		return null;
	}

	static void Show(string what)
	{
		Shown.Add(what);
		Console.WriteLine("[Etcetera] shows " + what);
	}
}

public static class EtceteraManager
{
	public static event Action<string> alertButtonClickedEvent;
	public static event Action<IDictionary> remoteNotificationReceivedEvent;
	public static event Action<IDictionary> remoteNotificationReceivedAtLaunchEvent;
	public static event Action urbanAirshipRegistrationSucceededEvent;

	// Host: the player taps the button with this title on the alert shown.
	public static void AnswerAlert(string buttonTitle)
	{
		Console.WriteLine("[Etcetera] alert answered: " + buttonTitle);
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(buttonTitle);
	}

	// Host: a push notification arrives while the game runs.
	public static void ReceiveRemoteNotification(IDictionary payload)
	{
		if (remoteNotificationReceivedEvent != null) remoteNotificationReceivedEvent(payload);
	}

	// Host: the game was launched from a push notification.
	public static void ReceiveRemoteNotificationAtLaunch(IDictionary payload)
	{
		if (remoteNotificationReceivedAtLaunchEvent != null) remoteNotificationReceivedAtLaunchEvent(payload);
	}

	// Host: the push service accepted the device's registration.
	public static void UrbanAirshipRegistrationSucceeded()
	{
		if (urbanAirshipRegistrationSucceededEvent != null) urbanAirshipRegistrationSucceededEvent();
	}
}

// Nothing here can verify the build, so every check answers "not verified"; it is only logged.
public static class EtceteraTwoBinding
{
	const string NotVerified = "not verified";

	public static string isJailBroken() { return NotVerified; }
	public static string isCracked(int expectedSize) { return NotVerified; }
	public static string isInfoPlistPatched() { return NotVerified; }
}
