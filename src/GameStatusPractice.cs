/*
 * Runs a timed target-shooting round: it counts down real seconds, spawns one target at a time and
 * a periodic bonus can, scores hits with a growing multiplier, and tracks the best score.
 * Frame-based fading of the Fader object gates the round: Update runs the fade first and only
 * counts down once the fade has ended, and Restart starts a fade-out that ends in a scene load. A
 * leaderboard wrapper supplies a friend's score to beat, refreshed when points rise or when a
 * friend request for this mode finishes. The high score and bullseye count are written to
 * SecurePrefs when time runs out and when the component is disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TemplateValsanix;

public class GameStatusPractice : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it only points to the live round.
	/// </summary>
	public static GameStatusPractice instance;
	public GameObject BonusCan;
	public int GameTime;
	public TextMesh TimeText;
	public TextMesh PointsText;
	public GameObject TargetPrefab;
	public TextMesh HighScoreText;
	public TextMesh ToBeatText;
	public Renderer ToBeatAvatar;
	public Texture2D ToBeatDefaultTexture;
	public DialogScaleInOut _ScaleInOut;
	
	private TGameCenterWrapper.GCFriend ToBeat = null;
	
	public GameObject BonusZnaczek;
	public TextMesh BonusText;
	public GameObject GameOver;
	public GameObject BallsBlocker;
	public GameObject NewRecord;
	/// <summary>
	/// Set once the running score passes a nonzero earlier best; TimeUp then raises the
	/// new-highscore callback.
	/// </summary>
	private bool is_highscore;
	
	private string timertext_org;
	private string pointstext_org;
	private string highscorestext_org;
	private string tobeattext_org;
	private int current_timer;
	private float timer;
	private float fade_dir;
	private float fade;
	public GameObject Fader;
	/// <summary>
	/// Scene index loaded when the fade-out ends; Restart overwrites the default of 2 set in Start.
	/// </summary>
	private int reload_target;
	private bool game_on;
	[HideInInspector]
	public int Points;
	[HideInInspector]
	public int Bonus = 1;
	[HideInInspector]
	public bool target_hit;
	[HideInInspector]
	public bool spawn_alowed = true;
	[HideInInspector]
	public bool game_over;
	private GameObject tarcza;
	private GameObject bonus;
	[HideInInspector]
	public int HighScore;
	/// <summary>
	/// Best score as loaded at Start; zero means there was no earlier record, so no NewRecord
	/// banner is shown.
	/// </summary>
	private int updated_highscore;
	/// <summary>
	/// Consecutive bullseyes; any other zone, including a miss, resets it.
	/// </summary>
	private int HitBullseyeRow;
	/// <summary>
	/// Lifetime bullseye total, loaded from and saved to SecurePrefs.
	/// </summary>
	private int HitBullseye;
	public AnimationCurve ZegarPitch;
	private string ToBeatPrevID = string.Empty;
	public static event Action<string> EventNewPlayerToBeat;
	
	private void Awake ()
	{
		instance = this;
		Time.timeScale = 2f;
		timertext_org = TimeText.text;
		highscorestext_org = HighScoreText.text;
		tobeattext_org = ToBeatText.text;
		
		// Invoke counts scaled time, so multiplying by the timeScale of 2 set above makes these
		// delays 1 and 30 real seconds.
		Invoke ("SpawnTarget", 1f * Time.timeScale);
		Invoke ("SpawnBonus", 30 * Time.timeScale);
		
		HighScore = SecurePrefs.GetInt ("HighScorePractice", 0);
		HitBullseye = SecurePrefs.GetInt ("HitBullseye", 0);
		
		if (NewRecord != null)
		{
			NewRecord.SetActiveRecursively (false);
		}
		
		TGameCenterWrapper.EventRetrieveFriendsToBeatFinished += EvRetrieveFriendsToBeatFinished;
	}
	
	private void Start ()
	{
		CommonStatus.GameStatus = this;
		current_timer = 0;
		timer = GameTime;
		// Starting at 3 and stepping by -0.15 per frame, the Fader stays fully opaque for about 13
		// frames because alpha is clamped to 1, and clears after about 20.
		fade = 3f;
		fade_dir = -0.15f;
		reload_target = 2;
		UpdatePoints ();
		UpdateBonus ();
		HighScoreText.text = string.Format (highscorestext_org, HighScore);
		game_on = true;
		updated_highscore = HighScore;
		UpdateTimer ();
		
		ToBeat = TSingleton<TGameCenterWrapper>.singleton.GetFriendToBeat (HighScore);
		// The to-beat panel is shown only when the wrapper reports ready and a network is
		// reachable; UpdateScoreToBeat does nothing while it is hidden.
		if (TGameCenterWrapper.IsGameCenterReady () == false || Application.internetReachability == NetworkReachability.NotReachable)
		{
			_ScaleInOut.SetVisible (false);
		}
		else
		{
			_ScaleInOut.SetVisible (true);
		}
		
		UpdateScoreToBeat (true);
	}
	
	private void Update ()
	{
		if (bonus)
		{
			if (bonus.transform.position.y < -15)
			{
				Destroy (bonus);
			}
		}
		
		// While a fade is running the method returns early, so the countdown pauses during both
		// fade-in and fade-out.
		if (fade_dir > 0 || fade_dir < 0)
		{
			fade += fade_dir;
			
			if (fade < 0)
			{
				fade_dir = 0;
				Fader.SetActiveRecursively (false);
			}
			
			// The fade_dir check keeps the starting fade-in value of 3 from triggering a scene
			// load.
			if (fade > 1 && fade_dir > 0)
			{
				fade_dir = 0;
				Application.LoadLevel (reload_target);
			}
			
			Color col = Color.white;
			col.a = Mathf.Clamp01 (fade);
			Fader.renderer.material.SetColor ("_Color", col);
			return;
		}
		
		if (game_on == false)
		{
			return;
		}
		
		if (Time.timeScale > 0)
		{
			// Dividing by timeScale turns scaled delta into real seconds, so GameTime is measured
			// in real time.
			timer -= Time.deltaTime / Time.timeScale;
			UpdateTimer ();
		}
	}
	
	private void UpdateTimer ()
	{
		// Text is rebuilt only when the rounded-up second changes: a timer of 65.3 gives 66, shown
		// as 1 minute 6 seconds.
		if (current_timer != Mathf.CeilToInt (timer) && game_over == false)
		{
			current_timer = Mathf.Clamp (Mathf.CeilToInt (timer), 0, 10000);
			int minuty = Mathf.FloorToInt (current_timer / 60);
			int sekundy = current_timer - (minuty * 60);
			
			TimeText.text = string.Format (timertext_org, minuty, sekundy);
			
			if (minuty == 0 && sekundy <= 10)
			{
				// In the last ten seconds a tick plays each second; the curve is sampled at 0 from
				// 10 down to 5 seconds left and climbs to 1 at zero.
				audio.pitch = ZegarPitch.Evaluate (1f - Mathf.Clamp (sekundy, 0, 5) / 5f);
				audio.Play ();
			}
			
			// TimeUp sets game_over, so the guard above keeps this from firing a second time.
			if (minuty == 0 && sekundy == 0)
			{
				TimeUp ();
			}
		}
	}
	
	private void TimeUp ()
	{
		game_over = true;
		CommonStatus.instance.game_over = true;
		CommonStatus.instance.HideGUI ();
		foreach (Transform ch in BallsBlocker.transform)
		{
			ch.gameObject.SetActive (false);
		}
		
		CommonStatus.instance.block = true;
		// Gives the ball object held by SwipeControlPractice an instant forward velocity change of
		// 2.
		SwipeControlPractice.instance.KulkaNaBlacie.rigidbody.AddForce (Vector3.forward * 2, ForceMode.VelocityChange);
		Instantiate (GameOver);
		
		if (is_highscore)
		{
			CommonStatus.instance.onNewHighscore ();
		}
		
		TSingleton<TGameCenterWrapper>.singleton.ReportScore (HighScore, "CK2_TargetMode");
		
		SecurePrefs.SetInt ("HighScorePractice", HighScore);
	}
	
	private void OnDisable ()
	{
		// Progress is sent as a percentage: each bullseye adds 1 toward CK2_M03 and every 5 add 1
		// toward CK2_H02; past 99 and 495 these calls are skipped, as TargetHit sends the full 100
		// at exactly 100 and 500.
		if (HitBullseye <= 99)
		{
			TSingleton<TGameCenterWrapper>.singleton.AwardAchievement ("CK2_M03", HitBullseye);
		}
		
		if (HitBullseye <= 495)
		{
			TSingleton<TGameCenterWrapper>.singleton.AwardAchievement ("CK2_H02", HitBullseye / 5f);
		}
		
		if (TSingleton<TGameCenterWrapper>.singleton != null)
		{
			TSingleton<TGameCenterWrapper>.singleton.ReportScore (HighScore, "CK2_TargetMode");
		}
		
		SecurePrefs.SetInt ("HitBullseye", HitBullseye);
		SecurePrefs.SetInt ("HighScorePractice", HighScore);
	}
	
	private void OnDestroy ()
	{
		// Unsubscribing the static event leaves it no reference to a destroyed instance.
		TGameCenterWrapper.EventRetrieveFriendsToBeatFinished -= EvRetrieveFriendsToBeatFinished;
		instance = null;
	}
	
	public void Restart (int target)
	{
		CommonStatus.instance.KillSounds ();
		// Update loads this scene once ReloadLevel's fade-out passes 1.
		reload_target = target;
		game_on = false;
		
		TSingleton<TGameCenterWrapper>.singleton.RetrieveFriendToBeatAndChallenge ("CK2_TargetMode", HighScore);
		
		ReloadLevel ();
	}
	
	public void TargetHit (int zone)
	{
		// A bullseye scores 5 times the multiplier in effect before this hit, adds one second, and
		// steps the multiplier 1, 2, 4, 6, 8 with a cap at 8; the third bullseye in a row scores 5
		// × 4 = 20.
		if (zone == 1)
		{
			target_hit = true;
			spawn_alowed = true;
			AddPoints (5);
			HitBullseyeRow++;
			HitBullseye++;
			
			if (HitBullseyeRow == 5)
			{
				TSingleton<TGameCenterWrapper>.singleton.AwardAchievement ("CK2_M00");
			}
			
			if (HitBullseyeRow == 10)
			{
				TSingleton<TGameCenterWrapper>.singleton.AwardAchievement ("CK2_H01");
			}
			
			if (HitBullseye == 100)
			{
				TSingleton<TGameCenterWrapper>.singleton.AwardAchievement ("CK2_M03", 100f);
			}
			
			if (HitBullseye == 500)
			{
				TSingleton<TGameCenterWrapper>.singleton.AwardAchievement ("CK2_H02", 100f);
			}
			
			timer++;
			
			if (Bonus == 1)
			{
				Bonus = 2;	
			}
			else
			{
				Bonus += 2;
			}
			
			Bonus = Mathf.Clamp (Bonus, 0, 8);
			UpdateBonus ();
		}
		
		// Zones 2 and 3 score 2 and 1 point times the current multiplier, then reset the
		// multiplier and the streak.
		if (zone == 2)
		{
			HitBullseyeRow = 0;
			spawn_alowed = true;
			target_hit = true;
			AddPoints (2);
			Bonus = 1;
			UpdateBonus ();
		}
		
		if (zone == 3)
		{
			HitBullseyeRow = 0;
			target_hit = true;
			AddPoints (1);
			Bonus = 1;
			UpdateBonus ();
		}
		
		//pudlo
		if (zone == 102)
		{
			// A miss scores nothing but still breaks the streak and the multiplier.
			HitBullseyeRow = 0;
			Bonus = 1;
			UpdateBonus ();
		}
		
		// Runs for every zone value, scheduling the next target half a real second later.
		Invoke ("SpawnTarget", 0.5f * Time.timeScale);
	}
	
	public void DisposeBall ()
	{
		// A ball removed without a zone hit setting target_hit loses the multiplier; the flag is
		// then cleared for the next ball.
		if (target_hit == false)
		{
			Bonus = 1;
		}
		
		UpdateBonus ();
		target_hit = false;
	}
	
	public void BonusPlus10 ()
	{
		timer += 10;
	}
	
	private void SpawnBonus ()
	{
		// Reschedules itself every 30 real seconds until time runs out; only the newest can is
		// held in bonus, which Update destroys once it falls below y = -15.
		if (timer > 0)
		{
			Invoke ("SpawnBonus", 30 * Time.timeScale);
			bonus = (GameObject) Instantiate (BonusCan);
			
			// Launches from x = -3 or 3 at y = -8, moving 1.5 to 2 units per second toward the
			// centre with an upward speed of 12.5.
			if (UnityEngine.Random.value > 0.5f)
			{
				bonus.transform.position = new Vector3 (-3f, -8f, 0f);
				bonus.rigidbody.velocity = new Vector3 (UnityEngine.Random.Range (1.5f, 2f), UnityEngine.Random.Range (12.5f, 12.5f), 0f);
				bonus.rigidbody.AddTorque (UnityEngine.Random.onUnitSphere * 1000);
			}
			else
			{
				bonus.transform.position = new Vector3 (3f, -8f, 0f);
				bonus.rigidbody.velocity = new Vector3 (-UnityEngine.Random.Range (1.5f, 2f), UnityEngine.Random.Range (12.5f, 12.5f), 0f);
				bonus.rigidbody.AddTorque (UnityEngine.Random.onUnitSphere * 1000);
			}
		}
	}
	
	private void SpawnTarget ()
	{
		if (game_over)
		{
			return;
		}
		
		tarcza = (GameObject) Instantiate (TargetPrefab);
		spawn_alowed = false;
		
		// Placement follows the multiplier: at 8 the prefab position is kept, at 4 x is limited to
		// the left half and at 6 to the right half, otherwise random offsets of up to 5 units
		// sideways and upward.
		if (Bonus != 8)
		{
			tarcza.transform.Translate (UnityEngine.Random.Range (-5f, 5f), UnityEngine.Random.Range (-0f, 5f), 0f);
		}
		
		if (Bonus == 4)
		{
			Vector3 pos = tarcza.transform.position;
			pos.x = UnityEngine.Random.Range (-5f, 0f);
			tarcza.transform.position = pos;
		}
		
		if (Bonus == 6)
		{
			Vector3 pos = tarcza.transform.position;
			pos.x = UnityEngine.Random.Range (0f, 5f);
			tarcza.transform.position = pos;
		}
	}
	
	public void AddPoints (int points)
	{
		Points += points * Bonus;
		UpdatePoints ();
	}
	
	public void UpdatePoints ()
	{
		PointsText.text = Points.ToString ();
		
		// HighScore follows the live score, so TimeUp and OnDisable store whichever is larger.
		if (Points > HighScore)
		{
			HighScore = Points;
			UpdateScoreToBeat (false);
			
			if (updated_highscore != 0)
			{
				NewRecord.SetActiveRecursively (true);
				is_highscore = true;
			}
		}
	}
	
	public void UpdateBonus ()
	{
		if (Bonus == 1)
		{
			BonusZnaczek.SetActiveRecursively (false);
			BonusText.text = string.Empty;
		}
		else
		{
			if (BonusZnaczek.active == false)
			{
				BonusZnaczek.SetActiveRecursively (true);
			}
			
			// The badge animation plays only when the displayed number changes, not on every call.
			if (BonusText.text != Bonus.ToString ())
			{
				BonusZnaczek.animation.Play ();
			}
			BonusText.text = Bonus.ToString ();
		}
	}
	
	public void ReloadLevel ()
	{
		// Fading to opaque at 0.07 per frame takes about 15 frames before Update loads
		// reload_target.
		Fader.SetActiveRecursively (true);
		fade = 0f;
		fade_dir = 0.07f;
		
		Color col = Color.white;
		col.a = fade;
		Fader.renderer.material.SetColor ("_Color", col);
	}
	
	public void UpdateToBeatPhoto (string id)
	{
		// The previous texture is kept for comparison and destroyed after a swap unless it is the
		// default texture.
		Texture2D prev_texture = (Texture2D)ToBeatAvatar.material.mainTexture;
		
		Texture2D tex = null;
		
		if (id != null && id != string.Empty)
		{
			tex = TSingleton<TGameCenterWrapper>.singleton.GetPlayerPhoto (id);
		}
		
		if (tex)
		{
			ToBeatAvatar.material.mainTexture = tex;
		}
		else
		{
			ToBeatAvatar.material.mainTexture = ToBeatDefaultTexture;
		}
		
		// The animation and EventNewPlayerToBeat fire only when the avatar texture actually
		// changes.
		if (ToBeatAvatar.material.mainTexture != prev_texture)
		{
			if (ToBeatAvatar.animation)
			{
				ToBeatAvatar.animation.Play ();
			}
			
			if (prev_texture != null && prev_texture != ToBeatDefaultTexture)
			{
				Destroy (prev_texture);
			}
			
			if (EventNewPlayerToBeat != null)
			{
				EventNewPlayerToBeat (id);
			}
		}
	}
	
	public void UpdateScoreToBeat (bool force)
	{
		if (_ScaleInOut.Visible == true)
		{
			// The friend is looked up against the larger of the running and best score; with no
			// such friend the player's own score and alias are shown.
			int max_score = Mathf.Max (Points, HighScore);
			ToBeat = TSingleton<TGameCenterWrapper>.singleton.GetFriendToBeat (max_score);
			
			string val_id = string.Empty;
			if (ToBeat != null)
			{
				ToBeatText.text = string.Format (tobeattext_org, ToBeat._Value.ToString (), ToBeat._Alias);
				val_id = ToBeat._Id;
			}
			else
			{
				ToBeatText.text = string.Format (tobeattext_org, max_score, TGameCenterWrapper.GetPlayerAlias ());
				val_id = TGameCenterWrapper.GetPlayerIdentifier ();
			}
			
			// The photo is refreshed only when the shown player's id changes, unless force is set
			// as Start does.
			if (ToBeatPrevID != val_id || force)
			{
				ToBeatPrevID = val_id;
				UpdateToBeatPhoto (val_id);
			}
		}
	}
	
	private void EvRetrieveFriendsToBeatFinished (string category, List<TGameCenterWrapper.GCFriend> friends)
	{
		// Only this mode's category is handled, and a finished request makes the panel visible
		// even if Start hid it.
		if (category == "CK2_TargetMode")
		{
			_ScaleInOut.Visible = true;
			UpdateScoreToBeat (false);
		}
	}
}
