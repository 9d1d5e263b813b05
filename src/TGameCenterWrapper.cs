/*
 * Wraps Game Center as one persistent object: it reports scores and achievements, opens the native
 * leaderboard and achievement screens, fetches friends, friend scores and profile photos, and
 * passes results on through its static events. Scores and achievements are cached before they are
 * sent and leave the cache only when a report-finished callback names them. Whatever is still
 * unconfirmed is written to PlayerPrefs on pause, reloaded in Awake, and sent again after
 * authentication or before a screen opens. A per-leaderboard "friends to beat" list is built from
 * loaded scores and also saved under that leaderboard's ID. Only the instance equal to the base
 * singleton loads saved data and subscribes to GameCenterManager events.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TemplateValsanix;

public class TGameCenterWrapper : TSingleton<TGameCenterWrapper> {
	/* Support Data%%--------------------*/
	public class GCFriend {
		/// <summary>
		/// Holds one player's identity and, when built from a GameCenterScore, that score's value,
		/// category and rank; _Id is also the part of the persisted key names that ties the fields
		/// together.
		/// </summary>
		public string _Id;
		public string _Alias;
		public string _AvatarPath;
		public string _Category;
		public long _Value;
		public int _Rank;

		/// <summary>
		/// Used for player data; category and rank keep their defaults.
		/// </summary>
		public GCFriend(GameCenterPlayer data, string strPath) {
			_Id = data.playerId;
			_Alias = data.alias;
			_AvatarPath = strPath;
			_Value = 0;
		}

		/// <summary>
		/// Used by LoadFriendsToBeat, where Load fills every field afterwards.
		/// </summary>
		public GCFriend() {}

		public GCFriend(string strID, string strAlias , string strAvatarPath) {
			_Id = strID;
			_Alias = strAlias;
			_AvatarPath = strAvatarPath; 
			_Value = 0;
		}

		/// <summary>
		/// Copies every score field; the avatar path stays empty because a score carries none.
		/// </summary>
		public GCFriend(GameCenterScore coScore) {
			_AvatarPath = string.Empty;
			this._Id = coScore.playerId;
			this._Alias = coScore.alias;
			this._Value = coScore.value;
			this._Category = coScore.category;
			this._Rank = coScore.rank;
		}

		/// <summary>
		/// Refreshes only the ID and alias, so an avatar path already set by EvProfilePhotoLoaded
		/// is kept.
		/// </summary>
		public void Init(GameCenterPlayer data) {
			_Id = data.playerId;
			_Alias = data.alias;
		}

		/// <summary>
		/// The ID is stored under a slot index per category, while the other fields are keyed by
		/// category plus ID. For example, category L1, index 0 and ID G:5 give the keys FTBID_L10
		/// and FTB_L1G:5_Alias.
		/// </summary>
		public void Save(int nIndex , string strCategory) {
			PlayerPrefsWrapper.SetString("FTBID_"+strCategory+nIndex,_Id);
			PlayerPrefsWrapper.SetStringSecure("FTB_"+strCategory+_Id+"_Alias",	_Alias);
			PlayerPrefsWrapper.SetString("FTB_"+strCategory+_Id+"_AvatarPath",	_AvatarPath);
			PlayerPrefsWrapper.SetString("FTB_"+strCategory+_Id+"_Category",	_Category);
			PlayerPrefsWrapper.SetInt("FTB_"+strCategory+_Id+"_Value",	(int)_Value);
			PlayerPrefsWrapper.SetInt("FTB_"+strCategory+_Id+"_Rank",		_Rank);
		}

		/// <summary>
		/// The slot's ID must be read first because every other key is built from it; a missing
		/// slot gives an empty ID, and the other fields then fall back to their defaults.
		/// </summary>
		public void Load(int nIndex, string strCategory) {
			_Id = PlayerPrefsWrapper.GetString("FTBID_"+strCategory+nIndex,string.Empty);
			_Alias = PlayerPrefsWrapper.GetStringSecure("FTB_"+strCategory+_Id+"_Alias",string.Empty);
			_AvatarPath = PlayerPrefsWrapper.GetString("FTB_"+strCategory+_Id+"_AvatarPath",string.Empty);
			_Category = PlayerPrefsWrapper.GetString("FTB_"+strCategory+_Id+"_Category",string.Empty);
			_Value =  PlayerPrefsWrapper.GetInt("FTB_"+strCategory+_Id+"_Value",0);
			_Rank = PlayerPrefsWrapper.GetInt("FTB_"+strCategory+_Id+"_Rank",0);
		}
	}

	private class LeaderboardSettings {
		public string _LeaderboardID = string.Empty;
		public bool _IsSocial = false;
		public bool _IsPersonalWindow = false;

		public LeaderboardSettings(bool bIsSocial, bool bIsPersonalWindow, string strleaderboardID) {
			_IsSocial = bIsSocial;
			_IsPersonalWindow = bIsPersonalWindow; 
		}
	}

	/* Support Data%%------------------------------*/
	private bool									m_bSystemAllowChallenges = false;
	/// <summary>
	/// Category of a friends-to-beat request still waiting for its scores;
	/// EvRetrieveFriendsToBeatDidLoad accepts only batches of this category and empties it after a
	/// match.
	/// </summary>
	private string 									m_strRetrieveCategoryFriendToBeat = string.Empty;
	/// <summary>
	/// Threshold that loaded scores must reach to enter the friends-to-beat list.
	/// </summary>
	private int 									m_nHiScore; 
	/// <summary>
	/// Known players keyed by ID, filled from player data and profile photo callbacks;
	/// ChallengeFriends targets every key except the local player.
	/// </summary>
	private Dictionary<string, GCFriend> 			m_vFriends 					= new Dictionary<string,GCFriend>();
	/// <summary>
	/// Best unconfirmed score per leaderboard ID.
	/// </summary>
	private Dictionary<string, long>				m_vCashedLeaderboards 		= new Dictionary<string, long>();
	/// <summary>
	/// Achievements counted as done: awarding an ID already present does nothing, and
	/// SaveCashedAchievements persists the entries with nonzero values.
	/// </summary>
	private Dictionary<string, float>				m_vAchievements 			= new Dictionary<string, float>();
	/// <summary>
	/// Achievement reports that no success callback has confirmed yet, each with its latest
	/// percent.
	/// </summary>
	private Dictionary<string, float>				m_vCashedAchievements 		= new Dictionary<string, float>();
	/// <summary>
	/// Scores at or above m_nHiScore for m_strFriendsToBeatLeaderboardID, in the order they were
	/// loaded.
	/// </summary>
	private List<GCFriend>							m_vFriendsToBeat 			= new List<GCFriend>();
	/// <summary>
	/// Leaderboard that the current m_vFriendsToBeat belongs to; also the suffix of its PlayerPrefs
	/// keys.
	/// </summary>
	private string 									m_strFriendsToBeatLeaderboardID = string.Empty;
	/// <summary>
	/// Action run once after a login started by ShowLeaderboard() or ShowAchievements();
	/// EvPlayerAuthenticated clears it after running it, and EvAuthenticationFailed clears it on
	/// failure.
	/// </summary>
	private Callback								m_LoginCallback = null;

	public static event Action <string , List<GCFriend>>	EventRetrieveFriendsToBeatFinished;
	public static event Action <List<GCFriend>> 			EventRetrieveFriendsScoresFinished;
	public static event Action <GCFriend>					EventRetrieveScoreForPlayerIDFinished; 
	public static event Action 								EventRetrieveFriendsFinished; 
	public static event Action 								EventRetrieveFriendsFailed; 
	public static event Action <string> 					EventProfilePhotoLoaded;

	public bool SystemAllowChallenges
	{
		get{ return m_bSystemAllowChallenges; }
	}

	public int NumFriendsToBeat { get{ return m_vFriendsToBeat.Count; } }

	/// <summary>
	/// Any instance other than the singleton skips loading and subscribing, so it attaches no
	/// handlers.
	/// </summary>
	protected override void Awake()	{
		base.Awake();

		if (this == singleton) {
			LoadSavedLeaderboards();
			LoadSavedAchievements();

			DontDestroyOnLoad (gameObject);
			GameCenterManager.playerAuthenticated += EvPlayerAuthenticated;
			GameCenterManager.playerFailedToAuthenticate += EvAuthenticationFailed;
			GameCenterManager.reportScoreFinished += EvReportScoreFinished;
			GameCenterManager.reportScoreFailed += EvReportScoreFailed;
			GameCenterManager.scoresLoaded += EvRetrieveFriendsToBeatDidLoad;
			// Two handlers listen to the same scoresLoaded event, so every score batch reaches
			// both; the category check in the friends-to-beat handler limits it to its own
			// requests.
			GameCenterManager.scoresLoaded += EvRetrieveFriendsScoresDidLoad;
			GameCenterManager.scoresForPlayerIdLoaded += EvRetrieveScoresForPlayerIDDidLoad;
			GameCenterManager.profilePhotoLoaded += EvProfilePhotoLoaded;
			GameCenterManager.profilePhotoFailed += EvProfilePhotoFailed;
			GameCenterManager.reportAchievementFinished += EvAwardAchievementSucceeded;
			GameCenterManager.loadPlayerDataFailed += EvLoadPlayerDataFailed;
			GameCenterManager.playerDataLoaded += EvPlayerDataLoaded;

			this.m_bSystemAllowChallenges = CanSendChallengeOsVersion();
		}
	}

	/// <summary>
	/// Removes exactly the handlers Awake added, and only on the singleton instance that added
	/// them.
	/// </summary>
	protected override void OnDestroy() {
		if( this == singleton) {
			GameCenterManager.playerAuthenticated -= EvPlayerAuthenticated;
			GameCenterManager.playerFailedToAuthenticate -= EvAuthenticationFailed;
			GameCenterManager.reportScoreFinished -= EvReportScoreFinished;
			GameCenterManager.reportScoreFailed -= EvReportScoreFailed;
			GameCenterManager.scoresLoaded -= EvRetrieveFriendsToBeatDidLoad;
			GameCenterManager.scoresLoaded -= EvRetrieveFriendsScoresDidLoad;
			GameCenterManager.scoresForPlayerIdLoaded -= EvRetrieveScoresForPlayerIDDidLoad;
			GameCenterManager.reportAchievementFinished -= EvAwardAchievementSucceeded;
			GameCenterManager.loadPlayerDataFailed -= EvLoadPlayerDataFailed;
			GameCenterManager.playerDataLoaded 	-= EvPlayerDataLoaded;
			GameCenterManager.profilePhotoLoaded -= EvProfilePhotoLoaded;
			GameCenterManager.profilePhotoFailed -= EvProfilePhotoFailed;
		}
		base.OnDestroy();
	}

	/// <summary>
	/// Resuming starts a login if the player is not authenticated yet. Pausing writes unconfirmed
	/// scores, achievements and the friends-to-beat list to PlayerPrefs so they survive until the
	/// next Awake.
	/// </summary>
	private void OnApplicationPause(bool bPause) {
		if (bPause == false) {
			LoginToGameCenter();
		} else {
			SaveCashedLeaderboards();
			SaveCashedAchievements();
			SaveFriendsToBeat();
		}
	}
	/*Common methods%%--------------*/
	public static bool IsGameCenterReady() {
		return GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated();
	}

	/// <summary>
	/// Does nothing when Game Center is unavailable or the player is already authenticated; the
	/// result arrives through EvPlayerAuthenticated or EvAuthenticationFailed.
	/// </summary>
	public static void LoginToGameCenter() {
		if (GameCenterBinding.isGameCenterAvailable () && !GameCenterBinding.isPlayerAuthenticated () ) {
			GameCenterBinding.authenticateLocalPlayer ();
		}
	}

	public static void SignOut() {
		IDebug.log("SignOut !");
	}

	/// <summary>
	/// Turns the major and minor version parts into a float and allows challenges from 6 upward.
	/// For example, 6.1.3 gives 6 + 1 * 0.1 = 6.1 and returns true; 5.1 gives false; a single part
	/// such as 7 gives 7. A non-numeric part falls into the catch and returns false.
	/// </summary>
	public static bool CanSendChallengeOsVersion() {
		string[] tStrOSVersion = iPhoneSettings.systemVersion.Split('.');
		float fCurrentOSVersion = 3.0f;
		try	{
			if( tStrOSVersion.Length > 1 ) {
				fCurrentOSVersion = int.Parse(tStrOSVersion[0]);
				fCurrentOSVersion += int.Parse(tStrOSVersion[1]) * 0.1f;
			} else if ( tStrOSVersion.Length > 0 ) {
				fCurrentOSVersion = int.Parse(tStrOSVersion[0]);
			}
			if ( fCurrentOSVersion >= 6 ) {
				return true;
			}
		} catch {
			return false;
		}
		return false;
	}
	/* End Common methods*/

	/*Common Gameplay methods%%------------*/
	public static string GetPlayerIdentifier() {
		return GameCenterBinding.playerIdentifier();
	}

	public static string GetPlayerAlias() {
		return GameCenterBinding.playerAlias();
	}

	/// <summary>
	/// Cached scores are flushed first so that the board includes them. When Game Center is not
	/// ready, this only starts a login and sets no callback, so the board does not open afterwards.
	/// </summary>
	public void ShowLeaderboard(string strLeaderboardID) {
		if(IsGameCenterReady()) {
			SubmitSavedScore();
			GameCenterBinding.showLeaderboardWithTimeScopeAndLeaderboard( GameCenterLeaderboardTimeScope.AllTime, strLeaderboardID );
		} else {
			LoginToGameCenter();
		}
	}

	/// <summary>
	/// When not ready, stores itself as the login callback so the board opens once authentication
	/// succeeds.
	/// </summary>
	public void ShowLeaderboard() {
		if(IsGameCenterReady()) {
			SubmitSavedScore();
			GameCenterBinding.showLeaderboardWithTimeScopeAndLeaderboard( GameCenterLeaderboardTimeScope.AllTime, "CK2_ClassicMode");
		} else {
			this.m_LoginCallback = this.ShowLeaderboard;
			LoginToGameCenter();
		}
	}
	
	/// <summary>
	/// Flushes cached achievements before opening; when not ready, it opens after login through the
	/// stored callback.
	/// </summary>
	public void ShowAchievements() {
		if(IsGameCenterReady()) {
			SubmitSavedAchievements();
			GameCenterBinding.showAchievements();
		} else {
			this.m_LoginCallback = this.ShowAchievements;
			LoginToGameCenter();
		}
	}
    
	/// <summary>
	/// Checks network reachability before login state; bShowAlert only decides whether the matching
	/// alert is shown, and the result is the same either way.
	/// </summary>
	public static bool CanSubmitData( bool bShowAlert) {
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			if (bShowAlert)
				EtceteraWrapper.showAlertWithTitleMessageAndButtons("Error!", "No internet connection!", new string[] { "OK" } );
			return false;
		}

		if (!TGameCenterWrapper.IsGameCenterReady())	{
			if (bShowAlert)
				EtceteraWrapper.showAlertWithTitleMessageAndButtons("Error!", "Please login to Game Center!", new string[] { "OK" } );
			return false;
		}
		return true;
	}

	public static void LoadProfilePhotoForLocalPlayer() {
		if( TGameCenterWrapper.IsGameCenterReady() ) {
			GameCenterBinding.loadProfilePhotoForLocalPlayer();
		}
	}
	
	/// <summary>
	/// Returns null when the ID is unknown, the avatar file is missing, reading throws, or the
	/// decoded image is narrower than 64 pixels.
	/// </summary>
	public Texture2D GetPlayerPhoto( string strPlayedID ) {
		Texture2D imgPhoto = null;
		if ( m_vFriends.ContainsKey( strPlayedID ) && File.Exists( m_vFriends[strPlayedID]._AvatarPath )) {
			try {
				byte[] raw = File.ReadAllBytes(m_vFriends[strPlayedID]._AvatarPath);
				if( raw != null ) {
					// LoadImage resizes the texture to the decoded image, so 128 by 128 is only a
					// starting size.
					imgPhoto = new Texture2D( 128, 128, TextureFormat.ARGB32 , false );
					imgPhoto.LoadImage( raw );
				}

				if( imgPhoto != null && imgPhoto.width < 64  ) {
					Destroy( imgPhoto );
					imgPhoto = null;
				}
			} catch ( Exception e ) {
				Debug.LogWarning("Nie udalo sie zaladowac zdjecie gracza "+strPlayedID + "\n" + e.Message);
				return null;
			}
		}
		return imgPhoto;
	}
	
	/// <summary>
	/// The score is cached before it is sent so that it survives an offline or failed report; it is
	/// sent again later by SubmitSavedScore.
	/// </summary>
	public void ReportScore(long lScore, string strLeaderboardName ) {
		IDebug.log("Report Score -> " +strLeaderboardName + " = " + lScore );
		CacheScore(lScore, strLeaderboardName);
		if ( IsGameCenterReady() ) {
			GameCenterBinding.reportScore(lScore, strLeaderboardName);
		}
	}
	
	/// <summary>
	/// Each ID is awarded at 100 percent only once. The ID enters m_vAchievements right away, so
	/// repeated calls are ignored even before Game Center confirms; the cached copy covers the
	/// offline case.
	/// </summary>
	public void AwardAchievement( string strAchievementID ) {
		if ( !m_vAchievements.ContainsKey( strAchievementID )) {
			m_vAchievements.Add( strAchievementID, 100 );
			CacheAchievements( strAchievementID , 100 );
			if( IsGameCenterReady() ) {
				GameCenterBinding.reportAchievement( strAchievementID, 100 );
			}
		}
	}

	/// <summary>
	/// Partial progress is cached and reported but not recorded as done, so later calls for the
	/// same ID still go through. For example, 40 and then 100 reports both, and only the second
	/// blocks further calls.
	/// </summary>
	public void AwardAchievement( string strAchievementID, float fPercent ) {
		if ( !m_vAchievements.ContainsKey( strAchievementID )) {
			if ( fPercent >= 100.0f ) {
				m_vAchievements.Add( strAchievementID, fPercent );
			}
			CacheAchievements( strAchievementID , fPercent );
			if( IsGameCenterReady() ) {
				GameCenterBinding.reportAchievement( strAchievementID, fPercent );
			}
		}
	}

	public void RetrieveScoresForPlayerID( string strPlayerID, string strLeaderboardID ) {
		if( IsGameCenterReady() ) {
			GameCenterBinding.retrieveScoresForPlayerId(strPlayerID, strLeaderboardID);
		}
	}

	/// <summary>
	/// Switching to another leaderboard first saves the current list under its old ID, then clears
	/// it and loads the saved list of the new one, so GetFriendToBeat has data before new scores
	/// arrive. The threshold and pending category are set before the request because the scores
	/// handler reads both.
	/// </summary>
	public void RetrieveFriendToBeatAndChallenge( string strCategoryFriendToBeat, int nHiScore ) {
		if ( IsGameCenterReady() && strCategoryFriendToBeat != string.Empty ) {
			if( m_strFriendsToBeatLeaderboardID != strCategoryFriendToBeat ) {
				if ( m_vFriendsToBeat.Count > 0 ) {
					SaveFriendsToBeat();
					m_vFriendsToBeat.Clear();
				}
				LoadFriendsToBeat( strCategoryFriendToBeat );
			}
			this.m_nHiScore = nHiScore;
			m_strRetrieveCategoryFriendToBeat = strCategoryFriendToBeat;
			GameCenterBinding.retrieveScores( true, GameCenterLeaderboardTimeScope.AllTime,	1, 100, strCategoryFriendToBeat);
		}
	}

	public void RetrieveFriendToBeatForPlayerID( string strCategoryFriendToBeat, int nHiScore, string strPlayerID ) {
		RetrieveFriendToBeatAndChallenge(strCategoryFriendToBeat,nHiScore);
	}
	
	public void RetrieveFriends(bool bLoadPhoto) {
		if ( IsGameCenterReady() ) {
			GameCenterBinding.retrieveFriends( bLoadPhoto, true );
		}
	}

	/// <summary>
	/// Scans from the end for the last entry whose value is at least nScore; if that entry is the
	/// local player, it steps one place toward index 0. For example, with values 500, 300, 200 and
	/// nScore 250, index 1 matches and 300 is returned, or 500 if index 1 is the local player.
	/// Returns null when no entry reaches nScore.
	/// </summary>
	public GCFriend GetFriendToBeat( int nScore ) {
		for( int i = m_vFriendsToBeat.Count - 1; i >= 0; --i ) {
			if( m_vFriendsToBeat[i]._Value >= nScore ) {
				if (i == 0 || m_vFriendsToBeat[i]._Id != GetPlayerIdentifier())
					return m_vFriendsToBeat[i];
				else
					return m_vFriendsToBeat[i-1];
			}
		}
		return null;
	}
	

	/// <summary>
	/// Linear search by ID; returns null when the ID is absent.
	/// </summary>
	public GCFriend GetFriendToBeat(string strPlayerID) {
		for( int i = 0; i < m_vFriendsToBeat.Count; ++i ) {
			if (m_vFriendsToBeat[i]._Id == strPlayerID)
				return m_vFriendsToBeat[i];
		}
		return null;
	}
	
	/*End Common Gameplay methods*/

	/* CASHING DATA  %%-------------------------------*/
	private void SaveCashedLeaderboards() {
		// The count and indexed pairs are written only when the cache has entries. Since
		// LoadSavedLeaderboards resets the count to 0, an empty cache at save time leaves nothing
		// to reload.
		int nCount = m_vCashedLeaderboards.Count;
		if ( nCount > 0 ) {
			PlayerPrefsWrapper.SetIntSecure("NumCashedLeaderboard",nCount); 
			int i = 0;
			foreach(KeyValuePair<string,long> Leaderboard in m_vCashedLeaderboards) {
				PlayerPrefsWrapper.SetStringSecure("Leaderboard_id"+i,Leaderboard.Key);
				PlayerPrefsWrapper.SetIntSecure("Leaderboard_val"+i,(int)Leaderboard.Value);
				i++;
			}
		}
	}

	private void LoadSavedLeaderboards() {
		// Entries go through CacheScore, so they merge with any higher value already cached.
		// Resetting the stored count afterwards means each saved set is read once, and the next
		// pause saves only what is still unconfirmed.
		int nCount = PlayerPrefsWrapper.GetIntSecure("NumCashedLeaderboard",0);
		
		string strLeaderboardID =string.Empty;
		
		for( int i = 0;i < nCount ; i++ ) {
			strLeaderboardID = PlayerPrefsWrapper.GetStringSecure("Leaderboard_id"+i,string.Empty);
			if(strLeaderboardID != string.Empty) {
				CacheScore( PlayerPrefsWrapper.GetIntSecure("Leaderboard_val"+i,0), strLeaderboardID );
			}
		}
		PlayerPrefsWrapper.SetIntSecure("NumCashedLeaderboard",0);
	}

	private void SaveFriendsToBeat() {
		// The count key includes the leaderboard ID, so each board keeps its own saved list.
		PlayerPrefsWrapper.SetInt("NumFriednsToBeat_"+this.m_strFriendsToBeatLeaderboardID, m_vFriendsToBeat.Count);
		for( int i = 0; i < m_vFriendsToBeat.Count; i++) {
			m_vFriendsToBeat[i].Save( i , this.m_strFriendsToBeatLeaderboardID );
		}
	}

	private void LoadFriendsToBeat( string strCategory ) {
		// The ID is set first because the count key and each GCFriend.Load depend on it. Entries
		// are appended, so the caller clears the list beforehand.
		m_strFriendsToBeatLeaderboardID = strCategory;
		int nCount = PlayerPrefsWrapper.GetInt("NumFriednsToBeat_"+m_strFriendsToBeatLeaderboardID,0);
		GCFriend tempFriend;
		for( int i = 0; i < nCount; i++) {
			tempFriend = new GCFriend();
			tempFriend.Load( i , m_strFriendsToBeatLeaderboardID );
			m_vFriendsToBeat.Add( tempFriend );
		}
	}

	private void RetrieveFriendToBeat() {
		if ( m_strRetrieveCategoryFriendToBeat != string.Empty ) {
			GameCenterBinding.retrieveScores( true, GameCenterLeaderboardTimeScope.AllTime,	1, 100, m_strRetrieveCategoryFriendToBeat);
		}
	}

	private void LoadPlayerData ( string [] tPlayersID, bool bLoadPhotos ) {
		GameCenterBinding.loadPlayerData( tPlayersID, bLoadPhotos, true );
	}

	/// <summary>
	/// Overwrites any earlier percent, so only the latest value per ID is resent.
	/// </summary>
	private void CacheAchievements( string strAchievementName, float fPercent ) {
		if ( m_vCashedAchievements.ContainsKey(strAchievementName ) ) {
			m_vCashedAchievements[ strAchievementName ] = fPercent;
		} else {
			m_vCashedAchievements.Add( strAchievementName, fPercent );
		}
	}

	private void SaveCashedAchievements() {
		// Unconfirmed reports are written under the cached keys only if any exist. The completed
		// set is always rewritten and its count stored even when it is zero; entries with value 0
		// are left out.
		int nCount = m_vCashedAchievements.Count;

		if ( nCount > 0 ) {
			Dictionary<string, float>.Enumerator itr = m_vCashedAchievements.GetEnumerator();
			PlayerPrefsWrapper.SetIntSecure("NumCashedAchievements", nCount); 
			
			int i = 0;
			while(itr.MoveNext()) {
				PlayerPrefsWrapper.SetStringSecure("Achieve_Cashed_id"+i,itr.Current.Key);
				PlayerPrefsWrapper.SetFloatSecure("Achieve_Cashed_val"+i,itr.Current.Value);
				i++;
			}
		}

		// Save to completed
		int nCompleted = 0;
		Dictionary<string, float>.Enumerator itrC = m_vAchievements.GetEnumerator();
		
		while(itrC.MoveNext()) {
			if (itrC.Current.Value != 0) {
				PlayerPrefsWrapper.SetStringSecure("Achieve_Complete_id" + nCompleted, itrC.Current.Key);
				PlayerPrefsWrapper.SetFloatSecure("Achieve_Complete_val" + nCompleted, itrC.Current.Value);
				
				nCompleted ++;
			}
		}
		
		PlayerPrefsWrapper.SetIntSecure("NumCompletedAchievements",nCompleted); 
	}
	
	private void LoadSavedAchievements() {
		// Cached entries are merged through CacheAchievements. Completed ones go straight into
		// m_vAchievements, so AwardAchievement ignores them after a restart. Both stored counts
		// are reset to 0 after reading.
		int nCount = PlayerPrefsWrapper.GetIntSecure("NumCashedAchievements",0);
		
		string strAchievementID =string.Empty;
		
		for( int i = 0;i < nCount ; i++ ) {
			strAchievementID = PlayerPrefsWrapper.GetStringSecure("Achieve_Cashed_id"+i,string.Empty);
			if(strAchievementID != string.Empty) {
				CacheAchievements( strAchievementID, PlayerPrefsWrapper.GetFloatSecure("Achieve_Cashed_val"+i,0.0f) );
			}
		}
		PlayerPrefsWrapper.SetIntSecure("NumCashedAchievements",0);
		
		// Completed
		int nCompleted = PlayerPrefsWrapper.GetIntSecure("NumCompletedAchievements",0);
		
		for( int i = 0; i < nCompleted; i++ ) {
			strAchievementID = PlayerPrefsWrapper.GetStringSecure("Achieve_Complete_id" + i, string.Empty);
			if(strAchievementID != string.Empty) {
				m_vAchievements[strAchievementID] = PlayerPrefsWrapper.GetFloatSecure("Achieve_Complete_val" + i,0.0f);
			}
		}
		PlayerPrefsWrapper.SetIntSecure("NumCompletedAchievements", 0);
	}

	/// <summary>
	/// Resends every cached achievement; entries leave the cache only through the success
	/// callbacks.
	/// </summary>
	public void SubmitSavedAchievements() {
		if ( IsGameCenterReady() ) {
			Dictionary<string, float>.Enumerator itr = m_vCashedAchievements.GetEnumerator();
			while(itr.MoveNext())
			{
				GameCenterBinding.reportAchievement( itr.Current.Key, itr.Current.Value );
			}
		}
	}
	
	/// <summary>
	/// Keeps the highest score per leaderboard. For example, a cached 300 followed by 250 keeps
	/// 300, and a later 400 replaces it.
	/// </summary>
	private void CacheScore(long lScore, string strLeaderboardName ) {
		if ( !m_vCashedLeaderboards.ContainsKey( strLeaderboardName ) ) {
			m_vCashedLeaderboards.Add( strLeaderboardName, lScore );
		} else if ( m_vCashedLeaderboards[strLeaderboardName] < lScore ) { 
			m_vCashedLeaderboards[ strLeaderboardName ] = lScore;
		}
	}
	
	/// <summary>
	/// Sends each cached best score; entries stay cached until EvReportScoreFinished removes them.
	/// </summary>
	public void SubmitSavedScore() {
		if ( IsGameCenterReady() ) {
			Dictionary<string, long>.Enumerator itr = m_vCashedLeaderboards.GetEnumerator();
			while(itr.MoveNext())
			{
				GameCenterBinding.reportScore(  itr.Current.Value, itr.Current.Key );
			}
		}
	}
	/* END CASHING DATA */
	/* GAME CENTER EVENTS HANDLERS  %%----------------*/
	private void EvPlayerAuthenticated() {
		// Unconfirmed data is flushed first. Then friends with photos and the local photo are
		// requested, and last the pending login callback runs once and is cleared.
		SubmitSavedScore();
		SubmitSavedAchievements();
		GameCenterBinding.showCompletionBannerForAchievements();
		RetrieveFriends(true);
		GameCenterBinding.loadProfilePhotoForLocalPlayer();

		if (m_LoginCallback != null)
			m_LoginCallback();
		m_LoginCallback = null;
	}

	private void EvAuthenticationFailed(string error) {
		// Drops the pending action so that a later login does not run it.
		m_LoginCallback = null;
	}
	
	private void EvReportScoreFinished(string strCathegory ) {
		print ("Report Score Finished -> " +strCathegory);
		// Confirmation removes that leaderboard's cached best; a later ReportScore creates the
		// entry again.
		if( m_vCashedLeaderboards.ContainsKey(strCathegory)) {
			m_vCashedLeaderboards.Remove( strCathegory );
		}
	}

	private void EvReportScoreFinished(string strCathegory, Dictionary<string, object> vExtraData ) {
		print ("Report Score Finished -> " +strCathegory);
		if( m_vCashedLeaderboards.ContainsKey(strCathegory)) {
			m_vCashedLeaderboards.Remove( strCathegory );
		}
	}
	
	private void EvReportScoreFailed(string strError ) {
		print ("Report Score Failed -> " +strError);
	}

	private void EvReportScoreFailed(string strLeaderboardID, string strError ) {
		print ("Report Score Failed -> " +strError + " to " + strLeaderboardID);
	}
	
	private void EvLoadScoresForLeaderboardFailed(string strLeaderboardID, string strError ) {
		print ("Report Score Failed -> " +strError + " to " + strLeaderboardID);
	}

	private void EvProfilePhotoLoaded( string path ) {
		// The player ID is rebuilt from the photo's file name by inserting a colon after each G;
		// for example, G12345.png gives G:12345. Unknown IDs get an entry with an empty ID and
		// alias until player data fills them through Init.
		string strPlayerID = Path.GetFileNameWithoutExtension(path).Replace("G","G:");

		if (m_vFriends.ContainsKey(strPlayerID)) {
			m_vFriends[strPlayerID]._AvatarPath = path;
		} else {
			m_vFriends.Add(strPlayerID, new TGameCenterWrapper.GCFriend(string.Empty,string.Empty,path));
		}
		if ( EventProfilePhotoLoaded != null )
			EventProfilePhotoLoaded( strPlayerID );
	}

	private void EvProfilePhotoFailed(string error) {
		IDebug.log("<GC> EvProfilePhotoFailed: " + error);
	}

	/// <summary>
	/// A player data failure is passed on as a friends retrieval failure.
	/// </summary>
	private void EvLoadPlayerDataFailed(string data) {
		IDebug.log("--> GameCenterWrapper: loadPlayerDataFailed - " + data);
		if ( EventRetrieveFriendsFailed != null )
			EventRetrieveFriendsFailed();
	}

	/// <summary>
	/// A confirmed ID leaves the unconfirmed cache, so it is not sent again.
	/// </summary>
	private void EvAwardAchievementSucceeded(string strAchievementID, bool bNewlyUnlocked) {
		if ( m_vCashedAchievements.ContainsKey( strAchievementID )) {
			m_vCashedAchievements.Remove( strAchievementID );
		}
	}

	private void EvAwardAchievementSucceeded(string strAchievementID) {
		if ( m_vCashedAchievements.ContainsKey( strAchievementID )) {
			m_vCashedAchievements.Remove( strAchievementID );
		}
	}

	private void EvAwardIncrementAchievementSucceeded(string strAchievementID, bool bNewlyUnlocked) {
		if ( m_vCashedAchievements.ContainsKey( strAchievementID )) {
			m_vCashedAchievements.Remove( strAchievementID );
		}
	}
  
	// Retrieve Score 
	protected void EvRetrieveFriendsToBeatDidLoad( List<GameCenterScore> list ) {
		// Only a non-empty batch whose first score has the pending category is used; other batches
		// that arrive through the shared scoresLoaded event are ignored.
		if ( list.Count > 0 && (list[0].category == m_strRetrieveCategoryFriendToBeat) ) {
			m_vFriendsToBeat.Clear();
			// Scanning from the end finds the last score at or above m_nHiScore and copies every
			// score from index 0 through it. For example, values 900, 700, 400 with threshold 500
			// copy the first two.
			for ( int i = list.Count - 1; i >= 0; --i ) {
				if( list[i].value >= m_nHiScore ) {
					foreach (var score in list.GetRange(0, i + 1))
						m_vFriendsToBeat.Add(new GCFriend(score));
					if ( EventRetrieveFriendsToBeatFinished != null )
						EventRetrieveFriendsToBeatFinished(this.m_strRetrieveCategoryFriendToBeat, m_vFriendsToBeat);
					// Clearing the pending category means later batches for this board no longer
					// match until a new request is made.
					m_strRetrieveCategoryFriendToBeat = string.Empty;
					break;
				}
			}
			// If no score reaches the threshold, the list holds only the local player and the
			// finished event is not raised.
			if ( m_vFriendsToBeat.Count == 0 ) {
				m_vFriendsToBeat.Add( new GCFriend( TGameCenterWrapper.GetPlayerIdentifier(), TGameCenterWrapper.GetPlayerAlias() ,string.Empty )); 
			}
		}
	}

	protected void EvRetrieveFriendsScoresDidLoad(List<GameCenterScore> list) {
		// Runs for every score batch, including friends-to-beat requests, and converts the batch
		// only when someone is subscribed.
		if ( list.Count > 0 && EventRetrieveFriendsScoresFinished != null)  {
			List<GCFriend> vFriendScores = new List<GCFriend>();
			foreach(var score in list)
				vFriendScores.Add( new GCFriend( score ));
			EventRetrieveFriendsScoresFinished( vFriendScores );
		}
	}

	/// <summary>
	/// Only the first score of the batch is passed on.
	/// </summary>
	protected void EvRetrieveScoresForPlayerIDDidLoad( List<GameCenterScore> list ) {
		if( list.Count > 0 && EventRetrieveScoreForPlayerIDFinished != null ) {
			EventRetrieveScoreForPlayerIDFinished( new GCFriend(list[0]) );
		}
	}

	/* END EVENT HANDLER %%-------------------------*/



	//Retrieve other players data 
	private void EvPlayerDataLoaded( List<GameCenterPlayer> playerData ) {
		// New players are added. For known players, only the ID and alias are refreshed, so a
		// stored photo path is kept. The event fires even when the list is empty.
		for ( int i = 0; i < playerData.Count;i++ ) {
			if( !m_vFriends.ContainsKey( playerData[i].playerId ) ) {
				m_vFriends.Add( playerData[i].playerId, new GCFriend( playerData[i], string.Empty ) );
			} else {
				m_vFriends[ playerData[i].playerId].Init( playerData[i] );
			}
		}
		if ( EventRetrieveFriendsFinished != null )
			EventRetrieveFriendsFinished();
	}
	
	/*challenge API%%---------------------------------------*/
	public void ChallengeFriends(long lScore, int nContext, string strLeaderboard, string strMessage) {
		// The keys of m_vFriends can include the local player's own ID from photo callbacks, so
		// that ID is removed before the challenge is sent.
		List<string> vFriendIDs = new List<string>(m_vFriends.Keys);
		vFriendIDs.Remove(GetPlayerIdentifier());
		GameCenterBinding.issueScoreChallenge(lScore, nContext, strLeaderboard, vFriendIDs.ToArray(), strMessage);
		// The challenged score is stored per leaderboard in plain PlayerPrefs, narrowed to int.
		PlayerPrefs.SetInt("Challenge_" + strLeaderboard, (int)lScore);
	}

	/*Global Debug */
	[ System.Diagnostics.Conditional ( "ENABLE_LOGS" ) ]
	private static void Log( string message ) {
		// Calls to Log are compiled out unless ENABLE_LOGS is defined.
		Debug.Log( message );
	}

	public static bool IsMinOSVersion( float fMinOSVersion) {
		// Takes the third space-separated token of the OS string and adds up its dot-separated
		// parts with place values 1, 0.1, 0.01 and so on; for example, 7.1.2 gives 7 + 0.1 + 0.02
		// = 7.12. Returns false when there are fewer than three tokens or any part is not numeric.
		string[] tStrOSVersion = SystemInfo.operatingSystem.Split(' ');

		try {
			if( tStrOSVersion.Length > 2 ) {
				string[] tSubStringOSVersion = tStrOSVersion[2].Split('.');
				float fMultiter = 1.0f;
				float fCurrentOSVersion = 0.0f;
				for( int i = 0 ; i < tSubStringOSVersion.Length ; i++ ) {
					fCurrentOSVersion += fMultiter * int.Parse(tSubStringOSVersion[i]);
					fMultiter /= 10.0f;
				}
				return fCurrentOSVersion >= fMinOSVersion;
			} 
		} catch (Exception) {
			Debug.LogError("Nie udalo sie sparsowac SystemInfo.operatingSystem = " + SystemInfo.operatingSystem );
			return false;
		}
		return false;
	}
}
