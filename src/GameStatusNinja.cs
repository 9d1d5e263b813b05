/*
 * Runs a timed round in which cans are launched upward from a set of spawn points and the player
 * scores by hitting them. A countdown drives the session, hits add points scaled by a multiplier,
 * and a regular can that falls away unhit resets that multiplier. Awake sets the static instance
 * and the time scale, and Start fills the HUD and the friend-to-beat panel. Update either steps
 * the fade overlay or culls fallen cans, counts down and schedules launches. When the clock
 * reaches zero, TimeUp blocks input, reports the best score and stores it, while Restart fades out
 * and loads a scene index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TemplateValsanix;

public class GameStatusNinja : MonoBehaviour
{
	public GameObject[] Armaty;

	public GameObject CanZwykly;

	public GameObject Can5Points;

	public GameObject Can10Points;

	public GameObject[] BonusCans;

	public int GameTime;

	public TextMesh TimeText;

	public TextMesh PointsText;

	public TextMesh HighScoreText;

	public TextMesh ToBeatText;

	public Renderer ToBeatAvatar;

	public Texture2D ToBeatDefaultTexture;

	public DialogScaleInOut _ScaleInOut;

	private TGameCenterWrapper.GCFriend ToBeat;

	public GameObject BonusZnaczek;

	public TextMesh BonusText;

	public GameObject GameOver;

	public GameObject BallsBlocker;

	public GameObject ArmataEmitter;

	public GameObject NewRecord;

	[HideInInspector]
	public int Points;

	[HideInInspector]
	public int BonusMultipler = 1;

	[HideInInspector]
	public bool target_hit;

	[HideInInspector]
	public bool game_over;

	[HideInInspector]
	public bool spawn_alowed = true;

	public float MinStrzalTimer;

	public float MaxStrzalTimer;

	public float MinVelocity;

	public float MaxVelocity;

	public float delay_weight;

	private float timer_shoot;

	private float baseTimeScale;

	private float delay_weight_block_timer;

	[HideInInspector]
	public int HighScore;

	private bool is_highscore;

	private string ToBeatPrevID = string.Empty;

	private string timertext_org;

	private string pointstext_org;

	private string highscorestext_org;

	private string tobeattext_org;

	private List<GameObject> puszki;

	private int current_timer;

	private float timer;

	public AnimationCurve ZegarPitch;

	public static GameStatusNinja instance;

	private int prev_armata;

	private float fade_dir;

	private float fade;

	public GameObject Fader;

	private int reload_target;

	private bool game_on;

	private int updated_highscore;

	public static event Action<string> EventNewPlayerToBeat;

	private void Awake()
	{
		GameStatusNinja.instance = this;
		// The scale is both applied and remembered because the round clock divides deltaTime by
		// this stored value to count real seconds while physics runs 1.8 times faster; a frame of
		// 0.018 scaled seconds takes 0.01 off the clock.
		this.baseTimeScale = (Time.timeScale = 1.8f);
		this.timertext_org = this.TimeText.text;
		this.highscorestext_org = this.HighScoreText.text;
		this.tobeattext_org = this.ToBeatText.text;
		this.puszki = new List<GameObject>();
		this.timer_shoot = 1.5f;
		this.prev_armata = -1;
		// The stored best is the baseline for the new-record check and for picking the friend to
		// beat.
		this.HighScore = SecurePrefs.GetInt("HighScoreNinja", 0);
		TGameCenterWrapper.EventRetrieveFriendsToBeatFinished += this.EvRetrieveFriendsToBeatFinished;
	}

	private void Start()
	{
		CommonStatus.GameStatus = this;
		this.current_timer = 0;
		this.timer = this.GameTime;
		// The fade starts at 3 and steps by -0.15 per frame, so the clamped alpha stays fully
		// opaque for about 14 frames, then drops until Update disables the Fader after about 21
		// frames.
		this.fade = 3f;
		this.fade_dir = -0.15f;
		// This is the scene index loaded after a fade-out when Restart is not given another
		// target.
		this.reload_target = 4;
		this.UpdatePoints();
		this.UpdateBonus();
		this.HighScoreText.text = string.Format(this.highscorestext_org, this.HighScore);
		this.game_on = true;
		this.UpdateTimer();
		this.ToBeat = TSingleton<TGameCenterWrapper>.singleton.GetFriendToBeat(this.HighScore);
		// The friend panel is shown only when the wrapper reports ready and the device has some
		// network reachability.
		if (!TGameCenterWrapper.IsGameCenterReady() || Application.internetReachability == NetworkReachability.NotReachable)
		{
			this._ScaleInOut.SetVisible(false);
		}
		else
		{
			this._ScaleInOut.SetVisible(true);
		}
		// The best score at the start of the round is kept here; UpdatePoints shows the new-record
		// banner only when it was nonzero, so a first-ever score is not flagged as a record.
		this.updated_highscore = this.HighScore;
		this.NewRecord.SetActiveRecursively(false);
		this.UpdateScoreToBeat(true);
	}

	private void Update()
	{
		// While a fade runs (fade_dir non-zero), the frame does nothing else, so there is no
		// culling, clock or launching. A negative direction fades the overlay in and hides it
		// below 0, and a positive direction loads reload_target once the fade passes 1.
		if (this.fade_dir > 0f || this.fade_dir < 0f)
		{
			this.fade += this.fade_dir;
			if (this.fade < 0f)
			{
				this.fade_dir = 0f;
				this.Fader.SetActiveRecursively(false);
			}
			if (this.fade > 1f && this.fade_dir > 0f)
			{
				this.fade_dir = 0f;
				Application.LoadLevel(this.reload_target);
			}
			Color col = Color.white;
			col.a = Mathf.Clamp01(this.fade);
			this.Fader.renderer.material.SetColor("_Color", col);
			return;
		}
		// The loop walks backwards so RemoveAt does not skip the entry after a removed one; any
		// can below y -15 leaves the list.
		for (int i = this.puszki.Count - 1; i >= 0; i--)
		{
			if (this.puszki[i].transform.position.y < -15f)
			{
				Puszka puszka = this.puszki[i].GetComponent<Puszka>();
				Bonus bonus = this.puszki[i].GetComponent<Bonus>();
				// Only a never-hit can without a Bonus component ends the streak; missed bonus
				// cans are free.
				if (!puszka.was_hit && !bonus)
				{
					this.ResetBonus();
				}
				UnityEngine.Object.Destroy(this.puszki[i]);
				this.puszki[i].SetActiveRecursively(false);
				this.puszki.RemoveAt(i);
			}
		}
		// After Restart clears game_on, fallen cans are still removed, but the clock and launches
		// stop.
		if (!this.game_on)
		{
			return;
		}
		// Both timers are skipped while paused at scale 0, which also keeps the division on the
		// launch timer from dividing by zero.
		if (Time.timeScale > 0f)
		{
			this.timer -= Time.deltaTime / this.baseTimeScale;
			this.UpdateTimer();
		}
		if (Time.timeScale > 0f)
		{
			// The launch timer divides by the current scale rather than the stored base, so
			// spacing stays in real seconds even if the scale is changed during play.
			this.timer_shoot -= Time.deltaTime / Time.timeScale;
			if (this.timer_shoot <= 0f)
			{
				this.SpawnBonus();
			}
		}
		// After FastShoot this countdown runs; while it is positive, ResetBonus leaves
		// delay_weight alone.
		if (Time.timeScale > 0f && this.delay_weight_block_timer > 0f)
		{
			this.delay_weight_block_timer -= Time.deltaTime / Time.timeScale;
		}
	}

	private void UpdateTimer()
	{
		// The HUD is refreshed only when the whole-second value changes, and rounding up means 0.3
		// s left shows as 1 s.
		if (this.current_timer != Mathf.CeilToInt(this.timer) && !this.game_over)
		{
			// The clamp turns a negative clock, for example after Minus5, into 0 so TimeUp still
			// fires. With 75.2 s left this gives 76, so minuty is 1 and sekundy is 16.
			this.current_timer = Mathf.Clamp(Mathf.CeilToInt(this.timer), 0, 10000);
			int minuty = Mathf.FloorToInt(this.current_timer / 60);
			int sekundy = this.current_timer - minuty * 60;
			this.TimeText.text = string.Format(this.timertext_org, minuty, sekundy);
			// In the last ten seconds each second plays a tick whose pitch comes from the curve at
			// 1 - min(s,5)/5: from 10 down to 5 s it reads 0, at 3 s it reads 0.4 and at 0 s it
			// reads 1.
			if (minuty == 0 && sekundy <= 10)
			{
				base.audio.pitch = this.ZegarPitch.Evaluate(1f - Mathf.Clamp(sekundy, 0, 5) / 5f);
				base.audio.Play();
			}
			// This runs once, because TimeUp sets game_over, and that blocks the check above from
			// then on.
			if (minuty == 0 && sekundy == 0)
			{
				this.TimeUp();
			}
		}
	}

	private void TimeUp()
	{
		this.game_over = true;
		CommonStatus.instance.game_over = true;
		CommonStatus.instance.HideGUI();
		foreach (Transform tx in this.BallsBlocker.transform)
		{
			tx.gameObject.SetActive(false);
		}
		CommonStatus.instance.block = true;
		// The base scale is put back so the closing ball push and game-over object run at the
		// normal round pace.
		Time.timeScale = this.baseTimeScale;
		SwipeControlNinja.instance.KulkaNaBlacie.rigidbody.AddForce(Vector3.forward * 2f, ForceMode.Impulse);
		UnityEngine.Object.Instantiate(this.GameOver);
		// The reported value is HighScore rather than Points, and UpdatePoints has already raised
		// it whenever this round beat it.
		TSingleton<TGameCenterWrapper>.singleton.ReportScore(this.HighScore, "CK2_TimeAttack");
		if (this.is_highscore)
		{
			CommonStatus.instance.onNewHighscore();
		}
		SecurePrefs.SetInt("HighScoreNinja", this.HighScore);
	}

	/// <summary>
	/// Leaving the scene before the clock runs out still reports and saves the best; the singleton
	/// check covers the wrapper being gone at teardown.
	/// </summary>
	private void OnDisable()
	{
		if (TSingleton<TGameCenterWrapper>.singleton != null)
		{
			TSingleton<TGameCenterWrapper>.singleton.ReportScore(this.HighScore, "CK2_TimeAttack");
		}
		SecurePrefs.SetInt("HighScoreNinja", this.HighScore);
	}

	private void OnDestroy()
	{
		// The static event would otherwise keep calling into this destroyed instance.
		TGameCenterWrapper.EventRetrieveFriendsToBeatFinished -= this.EvRetrieveFriendsToBeatFinished;
		GameStatusNinja.instance = null;
	}

	/// <summary>
	/// Clearing game_on stops the clock and launches. The friend list is then requested for the
	/// same score category, and the fade-out started by ReloadLevel makes Update load the target
	/// scene.
	/// </summary>
	public void Restart(int target)
	{
		CommonStatus.instance.KillSounds();
		this.reload_target = target;
		this.game_on = false;
		TSingleton<TGameCenterWrapper>.singleton.RetrieveFriendToBeatAndChallenge("CK2_TimeAttack", this.HighScore);
		this.ReloadLevel();
	}

	public void RegisterPuszka(GameObject p)
	{
		this.puszki.Add(p);
	}

	/// <summary>
	/// Plus5, Minus5 and InstantEnd only move the clock; UpdateTimer applies the change on the next
	/// frame and ends the round if the value is at or below zero.
	/// </summary>
	public void Plus5()
	{
		this.timer += 5f;
	}

	public void Minus5()
	{
		this.timer -= 5f;
	}

	/// <summary>
	/// A volley of 5-point cans leaves every spawn point after half a second, and the next random
	/// launch is pushed 3.5 s out.
	/// </summary>
	public void TripleShoot()
	{
		base.Invoke("FireAllArmata5Points", 0.5f);
		this.timer_shoot = 3.5f;
	}

	/// <summary>
	/// The next launch comes in 0.3 s, and later delays are shortened by 1.2 s; the 3.5 s block
	/// stops a missed can from clearing that weight right away.
	/// </summary>
	public void FastShoot()
	{
		this.timer_shoot = 0.3f;
		this.delay_weight = 1.2f;
		this.delay_weight_block_timer = 3.5f;
	}

	public void InstantEnd()
	{
		this.timer = 0f;
	}

	private void SpawnBonus()
	{
		// Once the clock is out no can is fired, and timer_shoot stays at or below zero, so this
		// is called every frame without effect.
		if (this.timer > 0f)
		{
			float delay = UnityEngine.Random.Range(this.MinStrzalTimer, this.MaxStrzalTimer);
			// The result is held within 0.1 to 5 s; with a roll of 2.0 and a delay_weight of 1.5,
			// the next launch comes 0.5 s later.
			this.timer_shoot = Mathf.Clamp(delay - this.delay_weight, 0.1f, 5f);
			this.FireArmata();
		}
	}

	private void FireArmata()
	{
		// The random pick moves one step on if it repeats the last spawn point. The loop then
		// always makes 10 checks, moving to the next point whenever something lies within 20 units
		// above the current one.
		int armata = UnityEngine.Random.Range(0, this.Armaty.Length);
		if (armata == this.prev_armata)
		{
			armata = (armata + 1) % this.Armaty.Length;
		}
		for (int i = 0; i != 10; i++)
		{
			if (Physics.Raycast(this.Armaty[armata].transform.position, Vector3.up, 20f))
			{
				armata = (armata + 1) % this.Armaty.Length;
			}
		}
		this.prev_armata = armata;
		GameObject can;
		// About 80% of launches are regular cans and 20% are a random bonus prefab.
		if (UnityEngine.Random.value > 0.2f)
		{
			can = (UnityEngine.Object.Instantiate(this.CanZwykly) as GameObject);
		}
		else
		{
			can = (UnityEngine.Object.Instantiate(this.BonusCans[UnityEngine.Random.Range(0, this.BonusCans.Length)]) as GameObject);
		}
		if (UnityEngine.Random.value > 0.5f)
		{
			can.transform.position = this.Armaty[armata].transform.position;
			// Cans fly mostly straight up with a sideways drift of at most 0.1, a random upward
			// speed and a random spin.
			can.rigidbody.velocity = new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(this.MinVelocity, this.MaxVelocity), 0f);
			can.rigidbody.AddTorque(UnityEngine.Random.onUnitSphere * 1000f);
		}
		else
		{
			can.transform.position = this.Armaty[armata].transform.position;
			can.rigidbody.velocity = new Vector3(-UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(this.MinVelocity, this.MaxVelocity), 0f);
			can.rigidbody.AddTorque(UnityEngine.Random.onUnitSphere * 1000f);
		}
		UnityEngine.Object.Instantiate(this.ArmataEmitter, this.Armaty[armata].transform.position, Quaternion.identity);
	}

	/// <summary>
	/// This is called by name through Invoke from TripleShoot; it fires one can per spawn point
	/// with no repeat or blockage checks.
	/// </summary>
	private void FireAllArmata5Points()
	{
		for (int i = 0; i != this.Armaty.Length; i++)
		{
			GameObject can = UnityEngine.Object.Instantiate(this.Can5Points) as GameObject;
			can.transform.position = this.Armaty[i].transform.position;
			can.rigidbody.velocity = new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(this.MinVelocity, this.MaxVelocity), 0f);
			can.rigidbody.AddTorque(UnityEngine.Random.onUnitSphere * 1000f);
			UnityEngine.Object.Instantiate(this.ArmataEmitter, this.Armaty[i].transform.position, Quaternion.identity);
		}
	}

	/// <summary>
	/// This is called by name through Invoke from RunBulletTime, and it is the same as the 5-point
	/// volley but with the 10-point prefab.
	/// </summary>
	private void FireAllArmata10Points()
	{
		for (int i = 0; i != this.Armaty.Length; i++)
		{
			GameObject can = UnityEngine.Object.Instantiate(this.Can10Points) as GameObject;
			can.transform.position = this.Armaty[i].transform.position;
			can.rigidbody.velocity = new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(this.MinVelocity, this.MaxVelocity), 0f);
			can.rigidbody.AddTorque(UnityEngine.Random.onUnitSphere * 1000f);
			UnityEngine.Object.Instantiate(this.ArmataEmitter, this.Armaty[i].transform.position, Quaternion.identity);
		}
	}

	public void AddPoints(int points)
	{
		// The multiplier is applied before it grows. With a multiplier of 3, a 10-point hit adds
		// 30 and raises it to 4, and it stops growing at 8. Each hit also adds a second to the
		// clock.
		this.Points += points * this.BonusMultipler;
		this.timer += 1f;
		this.UpdatePoints();
		if (this.BonusMultipler < 8)
		{
			this.BonusMultipler++;
		}
		this.UpdateBonus();
	}

	public void UpdateBonus()
	{
		if (this.BonusMultipler == 1)
		{
			this.BonusZnaczek.SetActiveRecursively(false);
			this.BonusText.text = string.Empty;
		}
		else
		{
			this.BonusZnaczek.SetActiveRecursively(true);
			// The badge animation plays only when the shown number changes, so repeated refreshes
			// at the same value stay still.
			if (this.BonusText.text != this.BonusMultipler.ToString())
			{
				this.BonusZnaczek.animation.Play();
			}
			this.BonusText.text = this.BonusMultipler.ToString();
		}
	}

	public void UpdatePoints()
	{
		this.PointsText.text = this.Points.ToString();
		// HighScore follows the live score as soon as it is passed, so the friend panel may move
		// on to the next friend mid-round.
		if (this.Points > this.HighScore)
		{
			this.HighScore = this.Points;
			this.UpdateScoreToBeat(false);
			if (this.updated_highscore != 0)
			{
				this.NewRecord.SetActiveRecursively(true);
				this.is_highscore = true;
			}
		}
	}

	public void RunBulletTime()
	{
		base.Invoke("FireAllArmata10Points", 0.5f);
		this.timer_shoot = 5f;
	}

	public void CanHit(int points)
	{
		this.AddPoints(points);
		// Each hit adds 0.2 s to delay_weight, capped at 1.5, so launches come faster as a streak
		// grows until ResetBonus clears it.
		this.delay_weight += 0.2f;
		if (this.delay_weight > 1.5f)
		{
			this.delay_weight = 1.5f;
		}
	}

	public void ResetBonus()
	{
		if (this.delay_weight_block_timer <= 0f)
		{
			this.delay_weight = 0f;
		}
		this.BonusMultipler = 1;
		this.UpdateBonus();
	}

	/// <summary>
	/// The fade rises from 0 by 0.07 per frame and passes 1 after 15 frames, at which point Update
	/// loads reload_target.
	/// </summary>
	public void ReloadLevel()
	{
		this.Fader.SetActiveRecursively(true);
		this.fade = 0f;
		this.fade_dir = 0.07f;
		Color col = Color.white;
		col.a = this.fade;
		this.Fader.renderer.material.SetColor("_Color", col);
	}

	public void UpdateToBeatPhoto(string id)
	{
		// The current texture is kept so it can be compared with the new one and destroyed when
		// replaced, unless it is the default.
		Texture2D avatar_tex = (Texture2D)this.ToBeatAvatar.material.mainTexture;
		Texture2D tex = null;
		if (id != null && id != string.Empty)
		{
			tex = TSingleton<TGameCenterWrapper>.singleton.GetPlayerPhoto(id);
		}
		if (tex)
		{
			this.ToBeatAvatar.material.mainTexture = tex;
		}
		else
		{
			this.ToBeatAvatar.material.mainTexture = this.ToBeatDefaultTexture;
		}
		// The animation, the texture cleanup and the event fire only when the avatar really
		// changes.
		if (this.ToBeatAvatar.material.mainTexture != avatar_tex)
		{
			if (this.ToBeatAvatar.animation)
			{
				this.ToBeatAvatar.animation.Play();
			}
			if (avatar_tex != null && avatar_tex != this.ToBeatDefaultTexture)
			{
				UnityEngine.Object.Destroy(avatar_tex);
			}
			if (GameStatusNinja.EventNewPlayerToBeat != null)
			{
				GameStatusNinja.EventNewPlayerToBeat(id);
			}
		}
	}

	public void UpdateScoreToBeat(bool force)
	{
		if (this._ScaleInOut.Visible)
		{
			// The friend search uses the higher of the round score and the best. With no friend
			// found, the panel shows the player's own score, alias and id.
			int last_score = Mathf.Max(this.Points, this.HighScore);
			this.ToBeat = TSingleton<TGameCenterWrapper>.singleton.GetFriendToBeat(last_score);
			string val_id = string.Empty;
			if (this.ToBeat != null)
			{
				this.ToBeatText.text = string.Format(this.tobeattext_org, this.ToBeat._Value.ToString(), this.ToBeat._Alias);
				val_id = this.ToBeat._Id;
			}
			else
			{
				this.ToBeatText.text = string.Format(this.tobeattext_org, last_score, TGameCenterWrapper.GetPlayerAlias());
				val_id = TGameCenterWrapper.GetPlayerIdentifier();
			}
			// The photo reloads only for a new id or when forced, as Start does.
			if (this.ToBeatPrevID != val_id || force)
			{
				this.ToBeatPrevID = val_id;
				this.UpdateToBeatPhoto(val_id);
			}
		}
	}

	private void EvRetrieveFriendsToBeatFinished(string category, List<TGameCenterWrapper.GCFriend> friends)
	{
		// Results for other categories are ignored; a matching result makes the panel visible
		// before refreshing it.
		if (category == "CK2_TimeAttack")
		{
			this._ScaleInOut.Visible = true;
			this.UpdateScoreToBeat(false);
		}
	}
}
