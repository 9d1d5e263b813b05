// Stand-in for the iOS Flurry analytics plugin: records and prints each session and event, sends nothing.
using System;
using System.Collections.Generic;
using System.Linq;

public static class FlurryAnalytics
{
	public static List<string> Events = new List<string>();

	public static void startSession(string apiKey) { Record("session started (" + apiKey + ")"); }
	public static void logEvent(string eventName) { Record("event: " + eventName); }
	public static void logEvent(string eventName, bool isTimed) { Record((isTimed ? "timed event: " : "event: ") + eventName); }
	public static void endTimedEvent(string eventName) { Record("end timed event: " + eventName); }

	public static void endTimedEvent(string eventName, Dictionary<string, string> parameters)
	{
		Record("end timed event: " + eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
	}

	static void Record(string what)
	{
		Events.Add(what);
		Console.WriteLine("[Flurry] " + what);
	}
}
