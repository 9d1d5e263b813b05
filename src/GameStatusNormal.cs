/*
 * Runs one round of the classic mode and keeps its state across scene loads. OnEnable copies the
 * SecurePrefs-backed static values into the *_Local fields, Update and SwipeControl change only
 * those copies, and OnDisable or a pause writes them back. Each registered puszka that drops below
 * y = -15 adds Bonus_Local points. An empty list while game_on ends the level as won, and no balls
 * left with nothing moving after a throw ends it as lost. A white Fader fades out at scene start
 * and fades in before Application.LoadLevel, and a panel shows the Game Center friend whose score
 * is next to beat.
 */
using UnityEngine;
using System.Collections.Generic;
using TemplateValsanix;

public class GameStatusNormal : MonoBehaviour {

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; SwipeControl reads and changes the ball counters
	/// through it.
	/// </summary>
	public static GameStatusNormal	instance;

	public eLevelID					LevelID;

	public GUIIconSwitcher			BallsText;
	public TextMesh					PointsText;
	public TextMesh					HighScoreText;

	public TextMesh					ToBeatText;
	public Renderer					ToBeatAvatar;
	public Texture2D				ToBeatDefaultTexture;
	public DialogScaleInOut			_ScaleInOut;

	/// <summary>
	/// Raised by UpdateToBeatPhoto with the new id whenever the avatar texture changes.
	/// </summary>
	public static event System.Action<string>	EventNewPlayerToBeat;
	/// <summary>
	/// Id whose photo was last loaded; UpdateScoreToBeat compares against it so the same photo is
	/// not fetched again.
	/// </summary>
	private string					ToBeatPrevID = string.Empty;
	private TGameCenterWrapper.GCFriend	ToBeat;

	public GameObject				BonusZnaczek;
	public TextMesh					BonusText;

	public GameObject				ExtraBallZnaczek;
	public TextMesh					ExtraBallText;

	public GameObject				GameOver;
	public GameObject				BallsBlocker;

	private string					orginal_higscore_text;
	private string 					orginal_tobeat_text;

	/// <summary>
	/// Filled by RegisterPuszka; entries leave when they fall below y = -15 or through
	/// UnregisterPuszka.
	/// </summary>
	private List<GameObject>		puszki;

	/// <summary>
	/// balls_used minus extra_balls is the number of the level's own balls spent; a value of 1 or
	/// less counts as a perfect clear.
	/// </summary>
	[HideInInspector]
	public int						balls_used;
	[HideInInspector]
	public int						extra_balls;

	private bool					game_on;

	private AudioSource				Oklaski;
	public AudioClip[]				PerfectSounds;
	public AudioClip				NotPerfectSound;
	public AudioClip				BuuSound;

	public GameObject				NewRecord;
	bool							is_highscore;

	public Texture2D				LastBallTexture;

	public GUIIconSwitcher[]		KreskiLeveli;

	/// <summary>
	/// throw_timer is the time of the last throw; wait_timer is the last time any puszka was still
	/// moving.
	/// </summary>
	private float					throw_timer;
	private float					wait_timer;

	public GameObject				Fader;
	/// <summary>
	/// fade is the Fader alpha before clamping and fade_dir its per-frame step: zero means idle,
	/// positive ends in a scene load, negative ends by hiding the Fader.
	/// </summary>
	private float					fade;
	private float					fade_dir;
	private int						reload_target;

	/// <summary>
	/// Working copies of the persisted statics, whose getters and setters each go to SecurePrefs.
	/// </summary>
	public int						Points_Local;
	public int						BallsNo_Local;
	public int						HighScore_Local;
	public int						Bonus_Local;

	/// <summary>
	/// High score at the start of the run, kept in PlayerPrefs "HighoscoresUpdated" so it survives
	/// the per-level reloads; NewRecord appears only when points beat a nonzero value of it.
	/// </summary>
	private int						updated_highscore;
	private bool					game_over_created;

	/// <summary>
	/// Loads persisted values into the working copies; OnDisable and OnApplicationPause write them
	/// back.
	/// </summary>
	void OnEnable()
	{
		Points_Local = Points;
		BallsNo_Local = BallsNo;
		HighScore_Local = HighScore;
		Bonus_Local = Bonus;
	}

	void OnDisable()
	{
		Points = Points_Local;
		BallsNo = BallsNo_Local;
		HighScore = HighScore_Local;
		Bonus = Bonus_Local;

		if(TSingleton<TGameCenterWrapper>.singleton != null)
		{
			// The persisted high score is reported to the "CK2_ClassicMode" board on every
			// disable, provided the wrapper exists.
			TSingleton<TGameCenterWrapper>.singleton.ReportScore( HighScore, "CK2_ClassicMode" );
		}
	}

	void OnDestroy()
	{
		TGameCenterWrapper.EventRetrieveFriendsToBeatFinished -= EvRetrieveFriendsToBeatFinished;

		instance = null;
	}

	void OnApplicationPause(bool pause)
	{
		// Only saves on pause; resuming leaves the working copies untouched.
		if(pause)
		{
			Points = Points_Local;
			BallsNo = BallsNo_Local;
			HighScore = HighScore_Local;
			Bonus = Bonus_Local;
		}
	}
	//-------------------------------------------------------------------------
	void Awake()
	{
		// Doubles game speed; Time.time and Invoke delays are scaled too, so the 5 s wait after a
		// throw is 2.5 real seconds.
		Time.timeScale = 2f;
		instance = this;
		puszki	= new List<GameObject>();
		balls_used = 0;
		extra_balls = 0;

		// A stored ball count of zero or less means no run is in progress (Restart and a lost game
		// leave BallsNo_Local at 0), so a new run starts with 5 balls, 0 points, level 0 and a 1x
		// bonus; -1 tells Start to take the current high score as the run's baseline.
		if( BallsNo <= 0 )
		{
			BallsNo = 5;
			Points = 0;
			Level = 0;
			Bonus = 1;

			PlayerPrefs.SetInt( "HighoscoresUpdated", -1 );
		}

		// Starts at 3 with a step of -0.15 per frame, so the Fader stays opaque for about 13
		// frames while alpha is clamped to 1 and is hidden after about 20.
		fade = 3f;
		fade_dir = -0.15f;
		reload_target = 3;

		ExtraBallZnaczek.SetActiveRecursively(false);

		// On the very first launch the stored high score is submitted 2 scaled seconds later.
		if( PlayerPrefs.GetInt( "OF_first_time" , 0) == 0 )
		{
			PlayerPrefs.SetInt( "OF_first_time" , 1);
			
			Invoke("SubmitHighscore", 2f);
		}

		TGameCenterWrapper.EventRetrieveFriendsToBeatFinished += EvRetrieveFriendsToBeatFinished;
	}
	
	void Start () {
		CommonStatus.GameStatus = this;
	
		// Picks the AudioSource named "Oklaski"; if several share that name, the last one found
		// wins.
		Object[]	sources = Object.FindObjectsOfType( typeof(AudioSource) );
		for(int i=0; i != sources.Length; ++i )
		{
			if( sources[i].name == "Oklaski" )
			{
				Oklaski = sources[i] as AudioSource;
				Oklaski.priority = 128;
			}
		}

		// The scene texts are kept as format strings and later filled by string.Format with scores
		// and aliases.
		orginal_higscore_text = HighScoreText.text;
		orginal_tobeat_text = ToBeatText.text;
		UpdateGUI();

		NewRecord.SetActiveRecursively(false);
		
		// The bonus badge shows only for a multiplier above 1.
		if( Bonus_Local > 1 )
		{
			BonusZnaczek.SetActiveRecursively(true);
			BonusText.text	= Bonus_Local.ToString();
			BonusZnaczek.animation.Play();
		}
		else
		{
			BonusZnaczek.SetActiveRecursively(false);
			BonusText.text = "2";
		}

		int level = Level;
		
		// Each KreskiLeveli entry covers five levels: for level 7 the first gets IconID 4, the
		// second 2, and the third (level -3) is hidden.
		for(int i=0; i != KreskiLeveli.Length; ++i )
		{
			if( level <= 4 && level >= 0 )
			{
				KreskiLeveli[i].IconID = level;
			}
			else
			{
				KreskiLeveli[i].IconID = 4;
			}

			if( level < 0 )
			{
				KreskiLeveli[i].gameObject.SetActiveRecursively(false);
			}

			level -= 5;
		}
		
		// Baseline for NewRecord: when a new run starts, the current high score is stored; on
		// later levels the stored value is read back.
		updated_highscore = HighScore_Local;
		if(PlayerPrefs.GetInt("HighoscoresUpdated", 0) == -1)
		{
			PlayerPrefs.SetInt("HighoscoresUpdated", HighScore_Local);
		}
		else
		{
			updated_highscore = PlayerPrefs.GetInt("HighoscoresUpdated", 0);
		}

		if( Points_Local > updated_highscore && updated_highscore != 0 )
		{
			NewRecord.SetActiveRecursively(true);
			is_highscore = true;
		}
		
		int	last_score = Mathf.Max( HighScore_Local, Points_Local );

		ToBeat = TSingleton<TGameCenterWrapper>.singleton.GetFriendToBeat( last_score );
		// Without Game Center or network the panel starts hidden; EvRetrieveFriendsToBeatFinished
		// can show it later.
		if( !TGameCenterWrapper.IsGameCenterReady()
			|| Application.internetReachability == NetworkReachability.NotReachable )
		{
			_ScaleInOut.SetVisible( false );
		}
		else
		{
			_ScaleInOut.SetVisible( true );
		}

		// Uses the run baseline; any later UpdateGUI call replaces it with the plain
		// HighScore_Local.
		HighScoreText.text = string.Format(orginal_higscore_text, updated_highscore.ToString());
		UpdateScoreToBeat(true);

		
	}

	void SubmitHighscore()
	{
		// A zero high score is never reported.
		if(HighScore_Local == 0)
			return;

		TSingleton<TGameCenterWrapper>.singleton.ReportScore( HighScore_Local, "CK2_ClassicMode" );
	}
	
	/// <summary>
	/// Zeroing BallsNo_Local makes the next Awake start a new run once OnDisable persists it, and
	/// game_on false stops the win and lose checks while the fade runs before loading target.
	/// </summary>
	public void Restart( int target )
	{
		CommonStatus.instance.KillSounds();
		reload_target = target;

		BallsNo_Local	= 0;
		game_on = false;

		TSingleton<TGameCenterWrapper>.singleton.RetrieveFriendToBeatAndChallenge( "CK2_ClassicMode", HighScore_Local );

		ReloadLevel();
	}

	void Update()
	{
		// Alpha is clamped to 0..1, so values above 1 keep the Fader opaque. The load fires only
		// while fading in, so the start value of 3 never triggers it.
		if( fade_dir > 0f || fade_dir < 0f )
		{
			fade += fade_dir;
			if( fade < 0f )
			{
				fade_dir = 0f;
				Fader.SetActiveRecursively(false);
			}
			if( fade > 1f && fade_dir > 0f)
			{
				fade_dir = 0f;
				Application.LoadLevel( reload_target );
			}
			
			Color	col = Color.white;
			col.a = Mathf.Clamp01(fade);
			Fader.renderer.material.SetColor( "_Color", col );
		}

		// Iterates backwards so RemoveAt does not skip an entry. Each fallen puszka scores
		// Bonus_Local points, e.g. 3 with a 3x bonus, unless the game is already over.
		for( int i= puszki.Count-1; i >= 0; --i )
		{
			Vector3	pos = puszki[i].transform.position;
			if( pos.y < -15f )
			{
				puszki[i].SetActiveRecursively(false);
				puszki.RemoveAt(i);
				if( !game_over_created )
				{
					Points_Local += 1 * Bonus_Local;
					UpdateGUI();
				}
			}
		}
		
		if( Points_Local > HighScore_Local )
		{
			HighScore_Local = Points_Local;
			UpdateScoreToBeat(false);

			if( Points_Local > updated_highscore && updated_highscore != 0 )
			{
				NewRecord.SetActiveRecursively(true);
				is_highscore = true;
			}

			UpdateGUI();
			
		}
		
		// Once a win or loss sets block, the checks below stop until the next load.
		if( CommonStatus.instance.block )
			return;

		if( game_on )
		{
			if( puszki.Count == 0 )
			{
				OnLevelEndWon();

				// przyznaj bonus za perfa, badz ustaw na 1x
				if( balls_used - extra_balls <= 1)
				{
					Bonus_Local++;
					if( Bonus_Local > 9 )
					{
						Bonus_Local = 9;
					}
				}
				else
				{
					Bonus_Local = 1;
				}
				
				// Level goes to SecurePrefs at once; each cleared level grants one more ball.
				Level++;
				BallsNo_Local++;
				
				if( balls_used - extra_balls <= 1)
				{
					if( Oklaski )
					{
						Oklaski.Stop();
						Oklaski.clip = PerfectSounds[ Random.Range(0, PerfectSounds.Length) ];
						Oklaski.Play();
					}
				}
				else if( Oklaski )
				{
					Oklaski.Stop();
					Oklaski.clip = NotPerfectSound;
					Oklaski.Play();
				}
				
				// Reloads after 3 scaled seconds (1.5 real); block and game_on false keep this
				// branch from running again.
				Invoke("ReloadLevel", 3f );
				CommonStatus.instance.block = true;
				game_on = false;
			}

			if( BallsNo_Local <= 0 && !game_over_created )
			{
				// A loss needs 5 scaled seconds since the last throw, then every puszka below 0.01
				// speed for 0.2 scaled seconds; during the first 5 seconds wait_timer keeps
				// resetting.
				if( Time.time > throw_timer + 5f )
				{
					bool	falling = true;

					for( int i=0; i != puszki.Count; ++i )
					{
						Vector3 wekt = puszki[i].rigidbody.velocity;
						if( wekt.magnitude > 0.01f )
							wait_timer = Time.time;
					}

					if( Time.time > wait_timer + 0.2f )
						falling = false;

					if( !falling )
					{
						CommonStatus.instance.HideGUI();

						OnLevelEndLost();

						CommonStatus.instance.block = true;
						
						if( Oklaski != null )
						{
							Oklaski.Stop();
							Oklaski.clip = BuuSound;
							Oklaski.Play();
						}

						SubmitHighscore();

						UpdateGUI();

						foreach(Transform ch in BallsBlocker.transform)
						{
							ch.gameObject.SetActive(false);
						}

						Instantiate(GameOver);
						// Ensures the game-over sequence runs once and stops any further scoring.
						game_over_created = true;

						
						if( is_highscore ) 
						{
							CommonStatus.instance.onNewHighscore();
						}
						
					}
					
				}
				else
				{		
					wait_timer = Time.time;
				}
			}
		}
		
	}

	/// <summary>
	/// Called by SwipeControl after each throw, restarting the wait before a loss can be declared.
	/// </summary>
	public void BallThrow()
	{
		throw_timer = Time.time;
		UpdateGUI();
	}
	
	/// <summary>
	/// Fades in from 0 by 0.07 per frame; about 15 frames later fade passes 1 and Update loads
	/// reload_target.
	/// </summary>
	public void ReloadLevel()
	{
		Fader.SetActiveRecursively(true);
		fade = 0f;
		fade_dir = 0.07f;

		Color	col = Color.white;
		col.a = fade;
		Fader.renderer.material.SetColor( "_Color", col );
	}

	/// <summary>
	/// The first registration sets game_on, so the win check cannot fire before the level's objects
	/// exist.
	/// </summary>
	public void RegisterPuszka( GameObject p )
	{
		puszki.Add(p);
		game_on = true;
	}

	/// <summary>
	/// Removes only the first match and awards no points.
	/// </summary>
	public void UnregisterPuszka( GameObject p )
	{
		for(int i=0; i != puszki.Count; ++i )
		{
			if( puszki[i] == p )
			{
				puszki.RemoveAt(i);
				return;
			}
		}
	}

	public void UpdateGUI()
	{
		// The ball icon counts spent balls, e.g. 3 left gives IconID 2; above 5 the badge shows
		// the surplus, so 7 balls shows "2".
		BallsText.IconID = 5 - BallsNo_Local;
		PointsText.text = Points_Local.ToString();
		HighScoreText.text = HighScore_Local.ToString();

		if( BallsNo_Local > 5 )
		{
			ExtraBallZnaczek.SetActiveRecursively(true);
			ExtraBallText.text = (BallsNo_Local-5).ToString();
		}
		else
		{
			ExtraBallZnaczek.SetActiveRecursively(false);
		}
	}
	//-------------------------------------------------------------------------
	void OnLevelEndWon()
	{
		// Runs before BallsNo_Local is raised for the win, so 0 here means the last ball cleared
		// the level. StrikesNo counts consecutive levels cleared with one throw and awards at 3, 4
		// and 5; any other outcome or no Game Center resets it.
		if( TGameCenterWrapper.IsGameCenterReady() )
		{
			//wygrana na ostatnim rzucie
			if( BallsNo_Local == 0 )
			{
				TSingleton<TGameCenterWrapper>.singleton.AwardAchievement( "CK2_E04" );
			}
			//wygrana po pierwszym rzucie
			else if( balls_used == 1 )
			{		
				++Achievements.instance.StrikesNo;
				int		count = Achievements.instance.StrikesNo;
				
				if( count == 3 )	TSingleton<TGameCenterWrapper>.singleton.AwardAchievement( "CK2_E07" );
				if( count == 4 )	TSingleton<TGameCenterWrapper>.singleton.AwardAchievement( "CK2_M08" );
				if( count == 5 )		TSingleton<TGameCenterWrapper>.singleton.AwardAchievement( "CK2_H06" );
			}
			else
			{
				Achievements.instance.StrikesNo = 0;
			}
		}
		else
		{
			Achievements.instance.StrikesNo = 0;
		}
	}

	void OnLevelEndLost()
	{
		Achievements.instance.StrikesNo = 0;
	}
	//-------------------------------------------------------------------------
	public static int BallsNo
	{
		// Every get and set of these properties goes to SecurePrefs; HighScore uses the key
		// "HighScoreClassic".
		get {
			return SecurePrefs.GetInt( "BallsNo", 0 );
		}
		set {
			SecurePrefs.SetInt( "BallsNo", value );
		}
	}

	public static int Points
	{
		get {
			return SecurePrefs.GetInt( "Points", 0 );
		}
		set {
			SecurePrefs.SetInt( "Points", value );
		}
	}

	public static int Level
	{
		get {
			return SecurePrefs.GetInt( "Level", 0 );
		}
		set {
			SecurePrefs.SetInt( "Level", value );
		}
	}

	public static int HighScore
	{
		get {
			return SecurePrefs.GetInt( "HighScoreClassic", 0 );
		}
		set {
			SecurePrefs.SetInt( "HighScoreClassic", value );
		}
	}

	public static int Bonus
	{
		get {
			return SecurePrefs.GetInt( "Bonus", 0 );
		}
		set {
			SecurePrefs.SetInt( "Bonus", value );
		}
	}
	
	/// <summary>
	/// A null or empty id, or no photo, gives the default texture. On a change it plays the avatar
	/// animation, destroys the replaced texture unless it is the default, and raises
	/// EventNewPlayerToBeat.
	/// </summary>
	public void UpdateToBeatPhoto( string id )
	{
		Texture2D	avatar_tex = ToBeatAvatar.material.mainTexture as Texture2D;
		Texture2D	tex = null;
		if( id != null && id != string.Empty )
			tex = TSingleton<TGameCenterWrapper>.singleton.GetPlayerPhoto( id );
	
		if( tex )
			ToBeatAvatar.material.mainTexture = tex;
		else
			ToBeatAvatar.material.mainTexture = ToBeatDefaultTexture;
	
		if( ToBeatAvatar.material.mainTexture != avatar_tex )
		{
			if( ToBeatAvatar.animation )
			{
				ToBeatAvatar.animation.Play();
			}
			
			if( avatar_tex != null && avatar_tex != ToBeatDefaultTexture )
				Destroy( avatar_tex );
			
			if( EventNewPlayerToBeat != null )
				EventNewPlayerToBeat( id );
		}
	}

	/// <summary>
	/// Only while the panel is visible. When GetFriendToBeat returns null, the player's own alias
	/// and score are shown instead; the photo is reloaded only on an id change or when forced.
	/// </summary>
	public void UpdateScoreToBeat( bool force )
	{
		if( _ScaleInOut.Visible )
		{
			int	last_score = Mathf.Max( Points_Local, HighScore_Local );
			ToBeat = TSingleton<TGameCenterWrapper>.singleton.GetFriendToBeat( last_score );
			
			string	val_id = string.Empty;
			
			if( ToBeat != null )
			{
				ToBeatText.text = string.Format(orginal_tobeat_text, ToBeat._Value.ToString(), ToBeat._Alias);
				val_id = ToBeat._Id;
			}
			else
			{
				ToBeatText.text = string.Format(orginal_tobeat_text, last_score, TGameCenterWrapper.GetPlayerAlias());
				val_id = TGameCenterWrapper.GetPlayerIdentifier();
			}

			if( ToBeatPrevID != val_id || force )
			{
				ToBeatPrevID = val_id;
				UpdateToBeatPhoto( val_id );
			}
		}
	}

	/// <summary>
	/// Reacts only to "CK2_ClassicMode" results; the friends list is not read, the panel is shown
	/// and refreshed from the wrapper.
	/// </summary>
	void EvRetrieveFriendsToBeatFinished( string category, List<TGameCenterWrapper.GCFriend> friends)
	{
		if( category == "CK2_ClassicMode" )
		{
			_ScaleInOut.Visible = true;
			UpdateScoreToBeat(false);
		}
	}
}
