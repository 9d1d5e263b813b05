/*
 * The timed belt mode ("TrafiAPuszke", hit the can): platforms (Platforma) carry cans along a
 * belt at their speed times tasmy_speed. Every registered can (Puszka) that falls below y -15
 * scores its Points times the bonus multiplier. The clock counts down in game time over the base
 * time scale; at zero the game ends with the game-over screen and the high score is saved.
 * Pickups (Bonus) call Plus5, Minus5, Bonus(2 or 4), TimeSlow, TimeFast, InstantEnd and
 * RunBulletTime, the slow motion that runs the time scale along SlowMotionCurve for
 * SlowMotionTime real seconds. Restart and ReloadLevel fade out and load a level, as the other
 * modes do.
 */
using System.Collections.Generic;
using UnityEngine;
using TemplateValsanix;

public class GameStatusTA : MonoBehaviour
{
	public static GameStatusTA instance;
	public int GameTime;
	public int LevelNo;
	public TextMesh TimeText;
	public TextMesh PointsText;
	public TextMesh HighScoreText;
	public GameObject BonusZnaczek;
	public TextMesh BonusText;
	public GameObject GameOver;
	public GameObject BallsBlocker;
	public GameObject NewRecord;
	public GameObject Fader;
	public AnimationCurve ZegarPitch;
	/// <summary>
	/// This is a factor on the base scale over real seconds: 1 at 0 s, 0.25 from 0.5 s to 4 s, and
	/// 1 again at 5 s, which is where the default SlowMotionTime ends.
	/// </summary>
	public AnimationCurve SlowMotionCurve = new AnimationCurve( new Keyframe( 0f, 1f ), new Keyframe( 0.5f, 0.25f ), new Keyframe( 4f, 0.25f ), new Keyframe( 5f, 1f ) );
	public float SlowMotionTime = 5f;
	
	[HideInInspector]
	public int Points;
	[HideInInspector]
	public int BonusMultipler = 1;
	[HideInInspector]
	public int HighScore;
	[HideInInspector]
	public float tasmy_speed = 1f;
	[HideInInspector]
	public bool game_over;
	
	private List<GameObject> puszki;
	private string timertext_org;
	private string highscorestext_org;
	private int current_timer;
	private float timer;
	private float baseTimeScale;
	/// <summary>
	/// A value of -1 means no slow motion; a value of 0 or more is the real seconds elapsed since
	/// RunBulletTime.
	/// </summary>
	private float slowmo_timer = -1f;
	private bool is_highscore;
	/// <summary>
	/// This holds the stored high score from Start; when it is 0, as in a first game, beating it
	/// does not show NewRecord.
	/// </summary>
	private int updated_highscore;
	private float fade_dir;
	private float fade;
	private int reload_target;
	private bool game_on;
	
	private void Awake ()
	{
		instance = this;
		// The countdown divides by this base scale, so at 1.8 the clock runs in real seconds while
		// the game runs 1.8 times faster.
		baseTimeScale = Time.timeScale = 1.8f;
		timertext_org = TimeText.text;
		highscorestext_org = HighScoreText.text;
		puszki = new List<GameObject> ();
		HighScore = SecurePrefs.GetInt ("HighScoreTA", 0);
	}
	
	private void Start ()
	{
		CommonStatus.GameStatus = this;
		current_timer = 0;
		timer = GameTime;
		// The fade-in steps per frame, not per second: alpha stays clamped at 1 for about 14
		// frames, and the fader turns off after about 21 frames.
		fade = 3f;
		fade_dir = -0.15f;
		reload_target = LevelNo;
		UpdatePoints ();
		UpdateBonus ();
		HighScoreText.text = string.Format (highscorestext_org, HighScore);
		game_on = true;
		updated_highscore = HighScore;
		NewRecord.SetActiveRecursively (false);
		UpdateTimer ();
	}
	
	private void Update ()
	{
		// During any fade the method returns early, so cans do not score and the clock stands
		// still.
		if (fade_dir > 0 || fade_dir < 0)
		{
			fade += fade_dir;
			
			if (fade < 0)
			{
				fade_dir = 0;
				Fader.SetActiveRecursively (false);
			}
			
			// A reload fade at 0.07 a frame passes 1 on its 15th frame and loads the level once,
			// because fade_dir is zeroed.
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
		
		// The loop walks backwards so that RemoveAt does not skip the next can.
		for (int i = puszki.Count - 1; i >= 0; i--)
		{
			// Destroyed cans compare equal to null and are dropped here.
			if (puszki[i] == null)
			{
				puszki.RemoveAt (i);
			}
			else if (puszki[i].transform.position.y < -15f)
			{
				Puszka p = puszki[i].GetComponent<Puszka> ();
				// After game over, fallen cans are still removed but give no points.
				if (p && !game_over)
				{
					AddPoints (p.Points);
				}
				// Destroy only takes effect at the end of the frame, so the can is also
				// deactivated to hide it at once.
				Destroy (puszki[i]);
				puszki[i].SetActiveRecursively (false);
				puszki.RemoveAt (i);
			}
		}
		
		// A blocked or finished game freezes the slow motion and the clock, but cans are still
		// cleared above.
		if (game_on == false || CommonStatus.instance.block)
		{
			return;
		}
		
		// The check for a scale above 0 keeps a paused game from dividing by zero.
		if (slowmo_timer >= 0f && Time.timeScale > 0f)
		{
			// real seconds of this frame, from the scale the frame ran at
			slowmo_timer += Time.deltaTime / Time.timeScale;
			
			if (slowmo_timer >= SlowMotionTime)
			{
				slowmo_timer = -1f;
				Time.timeScale = baseTimeScale;
			}
			else
			{
				// For example, 2 real seconds into slow motion the curve gives 0.25, so the scale
				// is 1.8 × 0.25 = 0.45.
				Time.timeScale = baseTimeScale * SlowMotionCurve.Evaluate (slowmo_timer);
			}
		}
		
		if (Time.timeScale > 0)
		{
			// The scaled delta over the base scale means that at scale 0.45 the clock runs at a
			// quarter of real speed.
			timer -= Time.deltaTime / baseTimeScale;
			UpdateTimer ();
		}
	}
	
	private void UpdateTimer ()
	{
		// The text is redrawn only when the whole second changes; ceiling rounding shows 4.2 s as
		// 5.
		if (current_timer != Mathf.CeilToInt (timer) && game_over == false)
		{
			// The clamp turns a negative timer, for example -3 after Minus5, into 0, which then
			// triggers TimeUp.
			current_timer = Mathf.Clamp (Mathf.CeilToInt (timer), 0, 10000);
			// For example, 125 gives 2 minutes and 5 seconds.
			int minuty = Mathf.FloorToInt (current_timer / 60);
			int sekundy = current_timer - (minuty * 60);
			
			TimeText.text = string.Format (timertext_org, minuty, sekundy);
			
			if (minuty == 0 && sekundy <= 10)
			{
				// In the last 10 seconds a tick plays each second; the pitch curve is read at 0
				// down to 5 s, then rises to 1 at 0 s (3 s gives 1 - 3/5 = 0.4).
				audio.pitch = ZegarPitch.Evaluate (1f - Mathf.Clamp (sekundy, 0, 5) / 5f);
				audio.Play ();
			}
			
			if (minuty == 0 && sekundy == 0)
			{
				TimeUp ();
			}
		}
	}
	
	private void TimeUp ()
	{
		game_over = true;
		game_on = false;
		slowmo_timer = -1f;
		// Any slow motion is cut, so the game-over screen runs at the base scale.
		Time.timeScale = baseTimeScale;
		CommonStatus.instance.game_over = true;
		CommonStatus.instance.HideGUI ();
		foreach (Transform ch in BallsBlocker.transform)
		{
			ch.gameObject.SetActive (false);
		}
		
		CommonStatus.instance.block = true;
		Instantiate (GameOver);
		
		if (is_highscore)
		{
			CommonStatus.instance.onNewHighscore ();
		}
		
		// The high score is also written in OnDisable, so it is kept when the level is left before
		// time is up.
		SecurePrefs.SetInt ("HighScoreTA", HighScore);
	}
	
	private void OnDisable ()
	{
		SecurePrefs.SetInt ("HighScoreTA", HighScore);
	}
	
	private void OnDestroy ()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
	
	public void Restart (int target)
	{
		CommonStatus.instance.KillSounds ();
		// Start sets reload_target to LevelNo, so ReloadLevel alone restarts the current level.
		reload_target = target;
		game_on = false;
		ReloadLevel ();
	}
	
	public void ReloadLevel ()
	{
		Fader.SetActiveRecursively (true);
		fade = 0f;
		// This fades from alpha 0 up; Update loads reload_target once the fade passes 1.
		fade_dir = 0.07f;
		
		Color col = Color.white;
		col.a = fade;
		Fader.renderer.material.SetColor ("_Color", col);
	}
	
	public void RegisterPuszka (GameObject p)
	{
		if (!puszki.Contains (p))
		{
			puszki.Add (p);
		}
	}
	
	public void UnregisterPuszka (GameObject p)
	{
		puszki.Remove (p);
	}
	
	public void Plus5 ()
	{
		timer += 5f;
	}
	
	public void Minus5 ()
	{
		timer -= 5f;
	}
	
	public void InstantEnd ()
	{
		timer = 0f;
	}
	
	public void Bonus (int multiplier)
	{
		// For example, Bonus(2) twice gives 4, and then Bonus(4) gives 16, clamped to 8; a factor
		// of 0 falls back to 1.
		BonusMultipler = Mathf.Clamp (BonusMultipler * multiplier, 1, 8);
		UpdateBonus ();
	}
	
	public void TimeSlow ()
	{
		// The speed halves or doubles within 0.25 to 4, so from 1 two TimeSlow calls reach 0.25
		// and further calls keep it there.
		tasmy_speed = Mathf.Clamp (tasmy_speed * 0.5f, 0.25f, 4f);
	}
	
	public void TimeFast ()
	{
		tasmy_speed = Mathf.Clamp (tasmy_speed * 2f, 0.25f, 4f);
	}
	
	public void RunBulletTime ()
	{
		// A call during a running slow motion restarts the curve from 0.
		if (!game_over)
		{
			slowmo_timer = 0f;
		}
	}
	
	public void AddPoints (int points)
	{
		// Points use the multiplier in force at the moment the can falls.
		Points += points * BonusMultipler;
		UpdatePoints ();
	}
	
	public void UpdatePoints ()
	{
		PointsText.text = Points.ToString ();
		
		if (Points > HighScore)
		{
			HighScore = Points;
			
			if (updated_highscore != 0)
			{
				NewRecord.SetActiveRecursively (true);
				is_highscore = true;
			}
		}
	}
	
	public void UpdateBonus ()
	{
		if (BonusMultipler == 1)
		{
			BonusZnaczek.SetActiveRecursively (false);
			BonusText.text = string.Empty;
		}
		else
		{
			BonusZnaczek.SetActiveRecursively (true);
			
			// The pop animation plays only when the shown multiplier changes.
			if (BonusText.text != BonusMultipler.ToString ())
			{
				BonusZnaczek.animation.Play ();
			}
			BonusText.text = BonusMultipler.ToString ();
		}
	}
}
