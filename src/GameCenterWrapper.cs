/*
 * Keeps one persistent Game Center bridge object alive across scenes and caches the player's
 * friends, completed achievement identifiers and the selected board's score list in PlayerPrefs as
 * XML, so data from an earlier run is ready before the network answers. Awake restores these
 * caches and parses the OS version. OnEnable subscribes the private handlers to the manager's
 * events, and those handlers fill and re-save the caches when replies arrive. Public calls such as
 * reportScore, retrieveScores and challengeFriends check availability and sign-in, then forward to
 * the binding; GetObject and SetObject are the shared persistence helpers.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

public class GameCenterWrapper : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened component; checkGCLogged returns false while it
    /// is null.
    /// </summary>
    public static GameCenterWrapper instance = null;

    /// <summary>
    /// Lets achievementsLoaded make the completion banner call once per sign-in; Awake and
    /// playerAuthenticated reset it.
    /// </summary>
    private bool bannerEnabled = false;

    /// <summary>
    /// Friend records matched by id, filled by playerDataLoaded and profilePhotoLoaded, persisted
    /// under GC_Friends and emptied when a different player signs in.
    /// </summary>
    private List<GCFriend> cachedFriends = null;

    /// <summary>
    /// PlayerPrefs key of the score list now held in highScores; LoadHiscores skips the read when
    /// the key matches, and ResetHiscores empties it to force a reload.
    /// </summary>
    private string loadedHiscoresName = string.Empty;

    /// <summary>
    /// Scores of the selected board in the order the service returned them; null means nothing is
    /// loaded, which retrieveScores takes as the cue to read the saved copy.
    /// </summary>
    private HighScore[] highScores = null;
    /// <summary>
    /// Identifiers already reported as complete, persisted under AchievementsCompleted so that
    /// reportAchievement does not send them again.
    /// </summary>
    private List<string> achievementsCompleted = null;
    /// <summary>
    /// Identifier of the last signed-in player, persisted under GC_PlayerID; a different identifier
    /// at sign-in wipes the per-player caches.
    /// </summary>
    private string playerID = null;

    /// <summary>
    /// OS version as major plus minor times 0.1, used by isGCChallengeAvailable.
    /// </summary>
    private float systemVersion = 3.0f;

    private void Awake()
    {
        bannerEnabled              = false;
        instance                   = this;
        DontDestroyOnLoad(this);

        // A missing or unreadable saved entry comes back as null, so the friend list falls back to
        // an empty list.
        playerID                   = PlayerPrefs.GetString("GC_PlayerID");
        cachedFriends              = (GameCenterWrapper.GetObject("GC_Friends", typeof(List<GCFriend>)) as List<GCFriend>);
        if (cachedFriends == null)
            cachedFriends          = new List<GCFriend>();
        // An empty array rather than null, so the first retrieveScores does not read the saved
        // board; ResetHiscores sets null to force that read.
        highScores                 = new HighScore[0];

        // Example: "6.1.3" splits into three parts and gives 6 + 1 * 0.1 = 6.1, while "7" gives
        // 7.0.
        string[] versionParts = iPhoneSettings.systemVersion.Split(new char[] { '.' });
        systemVersion              = 3.0f;
        // A non-numeric part throws and the empty catch keeps what was assigned before the throw:
        // 3.0, or the major part alone when only the minor part fails.
        try
        {
            if (versionParts.Length > 1)
            {
                systemVersion      = int.Parse(versionParts[0]);
                systemVersion     += (int.Parse(versionParts[1]) * 0.1f);
            }
            else if (versionParts.Length > 0)
            {
                systemVersion      = int.Parse(versionParts[0]);
            }
        }
        catch{}

        // Must run before any handler or IsAchievementCompleted, which all read
        // achievementsCompleted without a null check.
        LoadAchievements();
    }

    private void OnEnable()
    {
        // Subscribes before any request, since results come back only through these events;
        // OnDisable removes the same nine handlers so a disabled object is not called.
        GameCenterManager.playerAuthenticated                   += playerAuthenticated;
        GameCenterManager.profilePhotoLoaded                    += profilePhotoLoaded;
        GameCenterManager.profilePhotoFailed                    += profilePhotoFailed;
        GameCenterManager.loadPlayerDataFailed                  += loadPlayerDataFailed;
        GameCenterManager.playerDataLoaded                      += playerDataLoaded;
        GameCenterManager.retrieveScoresFailed                  += retrieveScoresFailed;
        GameCenterManager.scoresLoaded                          += scoresLoaded;
        GameCenterManager.loadAchievementsFailed                += loadAchievementsFailed;
        GameCenterManager.achievementsLoaded                    += achievementsLoaded;

        // Sends nothing unless already signed in; after a later sign-in, playerAuthenticated
        // requests friends itself.
        retrieveFriends();
    }

    private void OnDisable()
    {
        GameCenterManager.playerAuthenticated                   -= playerAuthenticated;
        GameCenterManager.profilePhotoLoaded                    -= profilePhotoLoaded;
        GameCenterManager.profilePhotoFailed                    -= profilePhotoFailed;
        GameCenterManager.loadPlayerDataFailed                  -= loadPlayerDataFailed;
        GameCenterManager.playerDataLoaded                      -= playerDataLoaded;
        GameCenterManager.retrieveScoresFailed                  -= retrieveScoresFailed;
        GameCenterManager.scoresLoaded                          -= scoresLoaded;
        GameCenterManager.loadAchievementsFailed                -= loadAchievementsFailed;
        GameCenterManager.achievementsLoaded                    -= achievementsLoaded;
    }

    /// <summary>
    /// Also requires network reachability, which reportScore and the other forwarding calls do not
    /// check.
    /// </summary>
    public bool isAvailableAndAuthenticated()
    {
        return (( Application.internetReachability != NetworkReachability.NotReachable ) && (GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()));
    }

    /// <summary>
    /// Needs a parsed OS version of 6.0 or more: 5.1 fails and 6.0 passes.
    /// </summary>
    public bool isGCChallengeAvailable()
    {
        return ((isAvailableAndAuthenticated() && (systemVersion >= 6.0f)));
    }

    /// <summary>
    /// Returns true only when reachable and signed in; otherwise shows a localized alert with two
    /// buttons and returns false.
    /// </summary>
    public bool checkGCLogged()
    {
        bool log = false;
        if (GameCenterWrapper.instance != null)
        {
            log = isAvailableAndAuthenticated();
            if (log == false)
            {
                // show alert message
                string ok      = LocalizationManager.singleton.GetText("ID_SYS_004");
                string no      = LocalizationManager.singleton.GetText("ID_SYS_005");
                string message = LocalizationManager.singleton.GetText("ID_SYS_010");
                EtceteraBinding.showAlertWithTitleMessageAndButton(message, ok, no);
            }
            else
            {
                if (isAvailableAndAuthenticated() == true)
                {
                    log = true;
                }
                else
                {
                    login();
                }
            }
        }

        return (log);
    }

    public void reportScore(int score, string boardName)
    {
        // When not signed in, the score is dropped without being queued.
        if ((GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()))
        {
            GameCenterBinding.reportScore(score, boardName);
        }
    }

    /// <summary>
    /// achievementsCompleted is set in Awake and in playerAuthenticated, so it is not null here.
    /// </summary>
    private bool IsAchievementCompleted(string name)
    {
        return (achievementsCompleted.Contains(name));
    }

    /// <summary>
    /// Reports the achievement at 100 percent once, then records and saves it locally so later
    /// calls with the same name do nothing. The record is made without waiting for the service;
    /// achievementsLoaded resends 100 percent for any recorded identifier the service still lists
    /// as incomplete.
    /// </summary>
    public void reportAchievement(string name)
    {
        if ((IsAchievementCompleted(name) == false) && (GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()))
        {
            // Must run before the name is added, because the overload skips names already in the
            // list.
            reportAchievement(name, 100.0f);
            achievementsCompleted.Add(name);
            GameCenterWrapper.SetObject("AchievementsCompleted", achievementsCompleted);
        }
    }

    /// <summary>
    /// Sends any percentage without recording it, so progress can be reported repeatedly until the
    /// one-argument overload marks it complete.
    /// </summary>
    public void reportAchievement(string name, float percent)
    {
        if ((IsAchievementCompleted(name) == false) && (GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()))
        {
            GameCenterBinding.reportAchievement(name, percent);
        }
    }

    public void showLeaderboards()
    {
        if ((GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()))
        {
            GameCenterBinding.showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope.AllTime);
        }
    }

    public void showAchievements()
    {
        if ((GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()))
        {
            GameCenterBinding.showAchievements();
        }
    }

    /// <summary>
    /// Challenges each cached friend without an entry at or above the given score on the loaded
    /// board. With score 500, a friend listed at 600 is skipped, while one listed at 400 or not
    /// listed is challenged. The score is stored under Challenge_ plus the board name even when
    /// nobody is challenged.
    /// </summary>
    public void challengeFriends(int score, int context, string boardName, string message)
    {
        if ((GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()))
        {
            List<string> challengedFriends = new List<string>();
            foreach (GCFriend friend in cachedFriends)
            {
                string id = friend.id;
                bool friendHasBeatenTheScore = false;
                // highScores is null after ResetHiscores until scores arrive; in that state every
                // friend is challenged.
                if (highScores != null)
                {
                    foreach (HighScore highscore in highScores)
                    {
                        if (id == highscore.playerId)
                        {
                            if (highscore.score >= score)
                            {
                                friendHasBeatenTheScore = true;
                            }
                            // Only the friend's first entry in the list is compared.
                            break;
                        }
                    }
                }

                if (friendHasBeatenTheScore == false)
                {
                    challengedFriends.Add(id);
                }
            }

            // The local player can be in cachedFriends, for example added by profilePhotoLoaded
            // for its own photo, so it is taken out before issuing the challenge.
            if (challengedFriends.Contains(playerID))
            {
                challengedFriends.Remove(playerID);
            }

            if (challengedFriends.Count > 0)
            {
                GameCenterBinding.issueScoreChallenge(score, context, boardName, challengedFriends.ToArray(), message);
            }

            PlayerPrefs.SetInt("Challenge_" + boardName, score);
        }
    }

    public void retrieveFriends()
    {
        if ((GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()))
        {
            GameCenterBinding.retrieveFriends(true, false);
        }
    }

    /// <summary>
    /// Refetches friends and achievements only when their caches are empty. It then clears the
    /// loaded key and the array so retrieveScores rereads the saved list for the board named by
    /// SelectedBoard before asking the service.
    /// </summary>
    public void ResetHiscores()
    {
        if ((cachedFriends == null) || (cachedFriends.Count == 0))
        {
            retrieveFriends();
        }

        if ((achievementsCompleted == null) || (achievementsCompleted.Count == 0))
        {
            getAchievements();
        }

        loadedHiscoresName           = string.Empty;
        highScores                   = null;
        retrieveScores();
    }

    /// <summary>
    /// When nothing is loaded, reads the saved list for the board named by the SelectedBoard pref,
    /// then requests all-time ranks 1 to 100 for that board.
    /// </summary>
    public void retrieveScores()
    {
        if (highScores == null)
        {
            LoadHiscores();
        }

        if ((GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()))
        {
            string selectedBoard = PlayerPrefs.GetString("SelectedBoard");
            GameCenterBinding.retrieveScores(true, GameCenterLeaderboardTimeScope.AllTime, 1, 100, selectedBoard);
        }
    }

    /// <summary>
    /// Unlike the other forwarding calls, this one sends without checking availability or sign-in.
    /// </summary>
    public void getAchievements()
    {
        GameCenterBinding.getAchievements();
    }

    /// <summary>
    /// When a player other than the stored one signs in, the friend and achievement caches are
    /// emptied and saved empty so the previous player's data is not reused, and the new identifier
    /// is stored. Friends, scores, achievements and the local profile photo are then requested for
    /// whoever is signed in.
    /// </summary>
    private void playerAuthenticated()
    {
        bannerEnabled = false;
        if (playerID != GameCenterBinding.playerIdentifier())
        {
            if (cachedFriends == null)
            {
                cachedFriends = new List<GCFriend>();
            }
            else
            {
                cachedFriends.Clear();
            }

            if (achievementsCompleted == null)
            {
                achievementsCompleted     = new List<string>();
            }
            else
            {
                achievementsCompleted.Clear();
            }

            GameCenterWrapper.SetObject("GC_Friends", cachedFriends);
            GameCenterWrapper.SetObject("AchievementsCompleted", achievementsCompleted);

            playerID                      = GameCenterBinding.playerIdentifier();
            PlayerPrefs.SetString("GC_PlayerID", playerID);
        }
        retrieveFriends();
        retrieveScores();
        getAchievements();

        GameCenterBinding.loadProfilePhotoForLocalPlayer();
    }

    /// <summary>
    /// Derives the player id from the photo's file name by putting a colon after each "G", so a
    /// file named G123 gives id G:123; the stored path has every colon removed. An unknown id gets
    /// a new friend entry, and the list is saved only on the next playerDataLoaded.
    /// </summary>
    private void profilePhotoLoaded(string path)
    {
        string id = System.IO.Path.GetFileNameWithoutExtension(path).Replace("G", "G:");
        bool idExist = false;
        for (int i = 0; i < cachedFriends.Count; i++)
        {
            if (cachedFriends[i].id == id)
            {
                cachedFriends[i].avatarPath = path.Replace(":", string.Empty);
                idExist = true;
                break;
            }
        }
        if (idExist == false)
        {
            GCFriend friendData           = new GCFriend();
            friendData.id                 = id;
            friendData.avatarPath         = path.Replace(":", string.Empty);
            cachedFriends.Add(friendData);
        }
    }

    private void profilePhotoFailed(string error)
    {
    }

    private void loadPlayerDataFailed(string data)
    {
    }

    /// <summary>
    /// Copies each incoming alias onto the cached friend with the same id, found by linear search,
    /// adds players not yet cached, then saves the whole list.
    /// </summary>
    private void playerDataLoaded(List<GameCenterPlayer> playerData)
    {
        for (int i = 0; i < playerData.Count; i++)
        {
            bool idExist = false;
            for (int j = 0; j < cachedFriends.Count; j++)
            {
                if (cachedFriends[j].id == playerData[i].playerId)
                {
                    idExist = true;
                    cachedFriends[j].alias = playerData[i].alias;
                    break;
                }
            }
            if (idExist == false)
            {
                GCFriend friendData     = new GCFriend();
                friendData.id           = playerData[i].playerId;
                friendData.alias        = playerData[i].alias;
                cachedFriends.Add(friendData);
            }
        }
        GameCenterWrapper.SetObject("GC_Friends", cachedFriends);
    }

    private void retrieveScoresFailed(string data)
    {
    }

    /// <summary>
    /// A null or empty reply keeps the previous array, so saved scores survive an empty fetch.
    /// Otherwise the array is rebuilt in reply order, saved, and each game-status object that
    /// exists is told to refresh its score to beat.
    /// </summary>
    private void scoresLoaded(List<GameCenterScore> scoresData)
    {
        if (scoresData != null)
        {
            if (scoresData.Count > 0)
            {
                highScores               = new HighScore[scoresData.Count];
                for (int i = 0; i < scoresData.Count; i++)
                {
                    highScores[i]        = new HighScore();
                    highScores[i].playerId = scoresData[i].playerId;
                    highScores[i].alias  = scoresData[i].alias;
                    highScores[i].score  = (int)scoresData[i].value;
                }
                // Saved under the board that SelectedBoard names when the reply arrives, not when
                // the request was made.
                SaveHiscores();

                if (GameStatusNinja.instance)
                {
                    GameStatusNinja.instance.UpdateScoreToBeat(false);
                }
                if (GameStatusNormal.instance)
                {
                    GameStatusNormal.instance.UpdateScoreToBeat(false);
                }
                if (GameStatusPractice.instance) {
                    GameStatusPractice.instance.UpdateScoreToBeat(false);
                }
            }
        }
    }

    private void loadAchievementsFailed(string error)
    {
    }

    /// <summary>
    /// Does nothing while the network is unreachable. Identifiers the service lists as complete are
    /// added locally; identifiers recorded locally that the service lists as incomplete are sent
    /// again at 100 percent. The list is then saved, and the banner call is made once per sign-in.
    /// </summary>
    private void achievementsLoaded(List<GameCenterAchievement> achievementsData)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            foreach (GameCenterAchievement achievement in achievementsData)
            {
                if (achievement.completed)
                {
                    if (achievementsCompleted.Contains(achievement.identifier) == false)
                    {
                        achievementsCompleted.Add(achievement.identifier);
                    }
                }
                else
                {
                    if (achievementsCompleted.Contains(achievement.identifier) == true)
                    {
                        GameCenterBinding.reportAchievement(achievement.identifier, 100.0f);
                    }
                }
            }
            GameCenterWrapper.SetObject("AchievementsCompleted", achievementsCompleted);

            if (bannerEnabled == false)
            {
                GameCenterBinding.showCompletionBannerForAchievements();
                bannerEnabled = true;
            }
        }
    }

    /// <summary>
    /// Needs only Game Center availability, not a signed-in player.
    /// </summary>
    public void login()
    {
        if ((GameCenterBinding.isGameCenterAvailable()))
        {
            GameCenterBinding.authenticateLocalPlayer();
        }
    }

    /// <summary>
    /// Writes highScores under HScores_ plus the selected board and records that key as loaded, so
    /// LoadHiscores does not read it back; with no board selected nothing is written.
    /// </summary>
    private void SaveHiscores()
    {
        string selectedBoard = PlayerPrefs.GetString("SelectedBoard");
        if (selectedBoard != string.Empty)
        {
            if (highScores != null)
            {
                loadedHiscoresName = "HScores_" + selectedBoard;
                GameCenterWrapper.SetObject(loadedHiscoresName, highScores);
            }
        }
    }

    /// <summary>
    /// Reads the saved list only when the selected board's key differs from the loaded one. A
    /// missing or corrupt entry leaves highScores null, and with no board selected nothing changes.
    /// </summary>
    private void LoadHiscores()
    {
        string selectedBoard = PlayerPrefs.GetString("SelectedBoard");
        if (selectedBoard != string.Empty)
        {
            selectedBoard = "HScores_" + selectedBoard;
            if (selectedBoard != loadedHiscoresName)
            {
                loadedHiscoresName = selectedBoard;
                highScores = GameCenterWrapper.GetObject(loadedHiscoresName, typeof(HighScore[])) as HighScore[];
            }
        }
    }

    /// <summary>
    /// Walks from the last entry toward the first and returns the first entry whose score is above
    /// the given one. With scores 900, 700, 500 and score 600 it returns 700; with score 950
    /// nothing beats it, the loop ends at index 0 and 900 is returned. A missing or empty list
    /// gives null.
    /// </summary>
    public HighScore GetHiscoreToBeat(int score)
    {
        HighScore hiscoreToBeat        = null;
        if ((highScores != null) && (highScores.Length > 0))
        {
            for (int i = highScores.Length - 1; i >= 0; i--)
            {
                hiscoreToBeat          = highScores[i];
                if (highScores[i].score > score)
                {
                    break;
                }
            }
        }
        return (hiscoreToBeat);
    }

    /// <summary>
    /// Loads the avatar file of the first cached friend with this id into a new texture, which the
    /// caller owns. LoadImage replaces the 256 by 256 size with the image's own; an unknown id or a
    /// missing file gives null.
    /// </summary>
    public Texture2D GetPlayerPhoto(string id)
    {
        Texture2D texture              = null;
        foreach (GCFriend friend in cachedFriends)
        {
            if ((friend != null) && (friend.id == id))
            {
                if (File.Exists(friend.avatarPath) == true)
                {
                    byte[] pngBytes = File.ReadAllBytes(friend.avatarPath);
                    if (pngBytes != null)
                    {
                        texture = new Texture2D(256, 256);
                        texture.LoadImage(pngBytes);
                    }
                }
                break;
            }
        }
        return (texture);
    }

    private void LoadAchievements()
    {
        achievementsCompleted          = (GameCenterWrapper.GetObject("AchievementsCompleted", typeof(List<string>)) as List<string>);
        if (achievementsCompleted == null)
        {
            achievementsCompleted      = new List<string>();
        }
    }

    /// <summary>
    /// Reads an XML string from PlayerPrefs and deserializes it as the given type. A missing key
    /// gives null; XML that fails to deserialize deletes the key and gives null, so a bad entry is
    /// not read again on later launches.
    /// </summary>
    public static object GetObject(string name, System.Type type)
    {
        string xmlString               = PlayerPrefs.GetString(name, string.Empty);
        if (xmlString == string.Empty)
        {
            return (null);
        }
        try
        {
            XmlSerializer serializer   = new XmlSerializer(type);
            object result              = null;
            using (StringReader sr     = new StringReader(xmlString))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // With no resolver, external resources referenced in the stored XML are not
                // fetched.
                settings.XmlResolver   = null;
                using (XmlReader reader = XmlReader.Create(sr, settings))
                {
                    result             = serializer.Deserialize(reader);
                }
            }
            return (result);
        }
        catch
        {
            PlayerPrefs.DeleteKey(name);
            return (null);
        }
    }

    /// <summary>
    /// Serializes the value's runtime type to XML and stores it under the name. A null value
    /// deletes the key, and so does a serialization failure, so the old value is not left behind.
    /// </summary>
    public static void SetObject(string name, object value)
    {
        try
        {
            string xmlString           = string.Empty;

            if (value != null)
            {
                XmlSerializer serializer = new XmlSerializer(value.GetType());
                using (MemoryStream ms   = new MemoryStream())
                {
                    serializer.Serialize(ms, value);
                    xmlString            = Encoding.UTF8.GetString(ms.ToArray());
                    // Drops any characters before the first "<", such as a byte order mark decoded
                    // into the string, so the stored text starts with the XML itself.
                    int trim             = xmlString.IndexOfAny(new char[] { '<' });
                    if (trim > 0)
                    {
                        xmlString        = xmlString.Remove(0, trim);
                    }
                }
                PlayerPrefs.SetString(name, xmlString);
            }
            else
            {
                PlayerPrefs.DeleteKey(name);
            }
        }
        catch
        {
            PlayerPrefs.DeleteKey(name);
        }
    }
}
