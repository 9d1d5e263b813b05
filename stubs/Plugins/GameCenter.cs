// Stand-in for the iOS Game Center plugin (sign-in, leaderboards, achievements): an in-memory service, no network, no UI.
using System;
using System.Collections.Generic;
using System.Linq;

public enum GameCenterLeaderboardTimeScope { Today, Week, AllTime }

public class GameCenterPlayer
{
	public string playerId;
	public string alias;
}

public class GameCenterScore
{
	public string category;
	public string playerId;
	public string alias;
	public long value;
	public int rank;
}

public class GameCenterAchievement
{
	public string identifier;
	public float percentComplete;
	public bool completed;
}

public static class GameCenterManager
{
	public static event Action playerAuthenticated;
	public static event Action<string> playerFailedToAuthenticate;
	public static event Action<string> reportScoreFinished;
	public static event Action<string> reportScoreFailed;
	public static event Action<string> reportAchievementFinished;
	public static event Action<List<GameCenterScore>> scoresLoaded;
	public static event Action<List<GameCenterScore>> scoresForPlayerIdLoaded;
	public static event Action<string> retrieveScoresFailed;
	public static event Action<List<GameCenterAchievement>> achievementsLoaded;
	public static event Action<string> loadAchievementsFailed;
	public static event Action<List<GameCenterPlayer>> playerDataLoaded;
	public static event Action<string> loadPlayerDataFailed;
	public static event Action<string> profilePhotoLoaded;
	public static event Action<string> profilePhotoFailed;

	internal static void OnPlayerAuthenticated() { if (playerAuthenticated != null) playerAuthenticated(); }
	internal static void OnReportScoreFinished(string board) { if (reportScoreFinished != null) reportScoreFinished(board); }
	internal static void OnReportScoreFailed(string error) { if (reportScoreFailed != null) reportScoreFailed(error); }
	internal static void OnReportAchievementFinished(string id) { if (reportAchievementFinished != null) reportAchievementFinished(id); }
	internal static void OnScoresLoaded(List<GameCenterScore> s) { if (scoresLoaded != null) scoresLoaded(s); }
	internal static void OnScoresForPlayerIdLoaded(List<GameCenterScore> s) { if (scoresForPlayerIdLoaded != null) scoresForPlayerIdLoaded(s); }
	internal static void OnRetrieveScoresFailed(string error) { if (retrieveScoresFailed != null) retrieveScoresFailed(error); }
	internal static void OnAchievementsLoaded(List<GameCenterAchievement> a) { if (achievementsLoaded != null) achievementsLoaded(a); }
	internal static void OnLoadAchievementsFailed(string error) { if (loadAchievementsFailed != null) loadAchievementsFailed(error); }
	internal static void OnPlayerDataLoaded(List<GameCenterPlayer> p) { if (playerDataLoaded != null) playerDataLoaded(p); }
	internal static void OnLoadPlayerDataFailed(string error) { if (loadPlayerDataFailed != null) loadPlayerDataFailed(error); }
	internal static void OnProfilePhotoFailed(string error) { if (profilePhotoFailed != null) profilePhotoFailed(error); }
	internal static void OnProfilePhotoLoaded(string path) { if (profilePhotoLoaded != null) profilePhotoLoaded(path); }
}

public static class GameCenterBinding
{
	public const string LocalPlayerId = "G:0000000001";
	public const string LocalPlayerAlias = "Player";
	const string NotSignedIn = "the local player is not signed in";

	public static List<string> Shown = new List<string>();

	static bool signedIn;
	static Dictionary<string, string> aliases = new Dictionary<string, string>();	// players other than the local one
	static Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();
	static Dictionary<string, float> achievements = new Dictionary<string, float>();
	static Dictionary<string, string> photos = new Dictionary<string, string>();

	// Host: a player's profile photo, a PNG file named as the service names it (the id without its colon, e.g. G0000000002.png).
	public static void AddPlayerPhoto(string playerId, string pngPath) { photos[playerId] = pngPath; }

	// Host: another player (a friend) holds this score on the board; a better score than the one kept replaces it.
	public static void AddPlayerScore(string playerId, string alias, string board, long score)
	{
		aliases[playerId] = alias;
		Keep(board, playerId, score);
	}

	// Host: forget everything; the local player is signed out.
	public static void Reset()
	{
		signedIn = false;
		aliases.Clear();
		boards.Clear();
		achievements.Clear();
		photos.Clear();
		Shown.Clear();
	}

	/// <summary>
	/// This is always true in this stub, while the real call reports whether the device supports
	/// Game Center.
	/// </summary>
	public static bool isGameCenterAvailable() { return true; }
	public static bool isPlayerAuthenticated() { return signedIn; }
	public static string playerAlias() { return signedIn ? LocalPlayerAlias : null; }
	public static string playerIdentifier() { return signedIn ? LocalPlayerId : null; }

	/// <summary>
	/// Sign-in succeeds at once with no dialog and raises playerAuthenticated inside this call; on
	/// a device the answer comes later from the system and can fail, but this stub never raises
	/// playerFailedToAuthenticate.
	/// </summary>
	public static void authenticateLocalPlayer()
	{
		signedIn = true;
		Console.WriteLine("[GameCenter] signed in as " + LocalPlayerAlias + " (" + LocalPlayerId + ")");
		GameCenterManager.OnPlayerAuthenticated();
	}

	public static void reportScore(long score, string board)
	{
		if (!signedIn) { GameCenterManager.OnReportScoreFailed(NotSignedIn); return; }
		Keep(board, LocalPlayerId, score);
		Console.WriteLine("[GameCenter] score " + score + " reported to " + board);
		GameCenterManager.OnReportScoreFinished(board);
	}

	public static void reportAchievement(string id, float percent)
	{
		if (!signedIn) { Console.WriteLine("[GameCenter] achievement " + id + " not reported: " + NotSignedIn); return; }
		float kept;
		if (!achievements.TryGetValue(id, out kept) || percent > kept)
			achievements[id] = Math.Min(percent, 100f);
		Console.WriteLine("[GameCenter] achievement " + id + " reported at " + percent + "%");
		GameCenterManager.OnReportAchievementFinished(id);
	}

	/// <summary>
	/// friendsOnly and timeScope are ignored here, so every kept best score on the board is ranked,
	/// where Game Center filters by friends and time period. start and end are 1-based and
	/// inclusive: 1 and 10 give the top ten, and a start below 1 counts as 1.
	/// </summary>
	public static void retrieveScores(bool friendsOnly, GameCenterLeaderboardTimeScope timeScope, int start, int end, string board)
	{
		if (!signedIn) { GameCenterManager.OnRetrieveScoresFailed(NotSignedIn); return; }
		List<GameCenterScore> all = Ranked(board);
		GameCenterManager.OnScoresLoaded(all.Skip(Math.Max(start, 1) - 1).Take(Math.Max(end - Math.Max(start, 1) + 1, 0)).ToList());
	}

	public static void retrieveScoresForPlayerId(string playerId, string board)
	{
		if (!signedIn) { GameCenterManager.OnRetrieveScoresFailed(NotSignedIn); return; }
		GameCenterManager.OnScoresForPlayerIdLoaded(Ranked(board).Where(s => s.playerId == playerId).ToList());
	}

	public static void getAchievements()
	{
		if (!signedIn) { GameCenterManager.OnLoadAchievementsFailed(NotSignedIn); return; }
		GameCenterManager.OnAchievementsLoaded(achievements.Select(a => new GameCenterAchievement {
			identifier = a.Key, percentComplete = a.Value, completed = a.Value >= 100f }).ToList());
	}

	/// <summary>
	/// loadAliases is ignored, and the friends are the players added through AddPlayerScore.
	/// </summary>
	public static void retrieveFriends(bool loadProfileImages, bool loadAliases)
	{
		if (!signedIn) { GameCenterManager.OnLoadPlayerDataFailed(NotSignedIn); return; }
		GameCenterManager.OnPlayerDataLoaded(aliases.Select(p => new GameCenterPlayer { playerId = p.Key, alias = p.Value }).ToList());
		if (loadProfileImages) Photos(aliases.Keys);
	}

	public static void loadPlayerData(string[] playerIds, bool loadProfileImages, bool loadAliases)
	{
		if (!signedIn) { GameCenterManager.OnLoadPlayerDataFailed(NotSignedIn); return; }
		List<GameCenterPlayer> found = new List<GameCenterPlayer>();
		foreach (string id in playerIds)
		{
			if (id == LocalPlayerId) found.Add(new GameCenterPlayer { playerId = id, alias = LocalPlayerAlias });
			else if (id != null && aliases.ContainsKey(id)) found.Add(new GameCenterPlayer { playerId = id, alias = aliases[id] });
		}
		GameCenterManager.OnPlayerDataLoaded(found);
		if (loadProfileImages) Photos(found.Select(p => p.playerId));
	}

	public static void loadProfilePhotoForLocalPlayer()
	{
		if (signedIn && photos.ContainsKey(LocalPlayerId)) GameCenterManager.OnProfilePhotoLoaded(photos[LocalPlayerId]);
		else GameCenterManager.OnProfilePhotoFailed("no photo");
	}

	static void Photos(IEnumerable<string> playerIds)
	{
		foreach (string id in playerIds.ToList()) if (photos.ContainsKey(id)) GameCenterManager.OnProfilePhotoLoaded(photos[id]);
	}

	public static void showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope timeScope) { Show("leaderboards (" + timeScope + ")"); }
	public static void showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope timeScope, string board) { Show("leaderboard " + board + " (" + timeScope + ")"); }
	public static void showAchievements() { Show("achievements"); }
	public static void showCompletionBannerForAchievements() { Show("completion banners for achievements"); }

	public static void issueScoreChallenge(long score, int context, string board, string[] playerIds, string message)
	{
		Show("score challenge " + score + " on " + board + " to [" + string.Join(", ", playerIds) + "]: " + message);
	}

	static void Show(string what)
	{
		Shown.Add(what);
		Console.WriteLine("[GameCenter] shows " + what);
	}

	static void Keep(string board, string playerId, long score)
	{
		Dictionary<string, long> scores;
		if (!boards.TryGetValue(board, out scores)) boards[board] = scores = new Dictionary<string, long>();
		long kept;
		if (!scores.TryGetValue(playerId, out kept) || score > kept) scores[playerId] = score;
	}

	static List<GameCenterScore> Ranked(string board)
	{
		Dictionary<string, long> scores;
		if (board == null || !boards.TryGetValue(board, out scores)) return new List<GameCenterScore>();
		List<GameCenterScore> list = scores.OrderByDescending(s => s.Value).Select(s => new GameCenterScore {
			category = board, playerId = s.Key, value = s.Value,
			alias = s.Key == LocalPlayerId ? LocalPlayerAlias : aliases[s.Key] }).ToList();
		for (int i = 0; i < list.Count; i++) list[i].rank = i + 1;
		return list;
	}
}
