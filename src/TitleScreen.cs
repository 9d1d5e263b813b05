/*
 * Plays the title-screen attract scene in slow motion at 0.2 time scale. Every 2 seconds Respawn
 * moves the camera to a random offset, sets a new drift, replaces the can stack and fires the ball
 * into it 0.1 s later. Start also resets the static counters of the normal mode. Update drifts the
 * camera, keeps it aimed at the target and loads scene 1 when a stored flag is set.
 */
using System;
using UnityEngine;

public class TitleScreen : MonoBehaviour
{
	public GameObject Puszki;

	public GameObject Ball;

	public GameObject Lookat;

	private Vector3 ball_start;

	private Vector3 camera_start;

	private Vector3 camera_dir;

	private GameObject puszki_na_scenie;

	private float delay;

	private void Start()
	{
		Time.timeScale = 0.2f;
		ball_start = this.Ball.transform.position;
		camera_start = Camera.main.transform.position;
		base.InvokeRepeating("Respawn", 0f, 2f);
		GameStatusNormal.BallsNo = 5;
		GameStatusNormal.Points = 0;
		GameStatusNormal.Level = 0;
		GameStatusNormal.Bonus = 1;
	}

	private void Update()
	{
		Camera.main.transform.Translate(this.camera_dir);
		Camera.main.transform.LookAt(this.Lookat.transform.position);
		if (PlayerPrefs.GetInt("ReloadLevel", 0) == 1)
		{
			// The flag is cleared before loading so the jump happens only once.
			PlayerPrefs.SetInt("ReloadLevel", 0);
			Application.LoadLevel(1);
		}
	}

	private void Respawn()
	{
		Camera.main.transform.position = this.camera_start + new Vector3(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-0.5f, 2.5f), 0f);
		Camera.main.transform.LookAt(this.Lookat.transform.position);
		// The drift is a random direction with z zeroed, and Translate applies it in the camera's
		// local space each frame.
		this.camera_dir = UnityEngine.Random.onUnitSphere * 0.008f;
		this.camera_dir.z = 0f;
		if (this.puszki_na_scenie)
		{
			UnityEngine.Object.Destroy(this.puszki_na_scenie);
		}
		this.Ball.transform.position = this.ball_start + UnityEngine.Random.insideUnitSphere * 1.5f;
		this.Ball.rigidbody.velocity = Vector3.zero;
		this.puszki_na_scenie = (UnityEngine.Object.Instantiate(this.Puszki) as GameObject);
		base.Invoke("Fire", 0.1f);
	}

	private void Fire()
	{
		this.Ball.transform.position = this.ball_start + UnityEngine.Random.insideUnitSphere * 1.5f;
		this.Ball.rigidbody.velocity = Vector3.zero;
		// The ball is thrown mostly along z with a force of 5000–15000, with sideways and vertical
		// parts of at most 200.
		this.Ball.rigidbody.AddForce(UnityEngine.Random.Range(-200f, 200f), UnityEngine.Random.Range(-200f, 200f), UnityEngine.Random.Range(5000f, 15000f));
	}
}
