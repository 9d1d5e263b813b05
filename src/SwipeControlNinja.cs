/*
 * Turns a drag that starts in the bottom fifth of the screen into a shot. While the finger is
 * held, the launcher and the ball on the table follow it sideways wherever the ray hits this
 * object's collider. When it is released above that strip, a bullet is spawned with a velocity
 * built from the hold time, the launcher's sideways offset, the swipe and the release height, and
 * the table ball respawns. CommonStatus.instance.block stops all input handling.
 */
using System;
using UnityEngine;

public class SwipeControlNinja : MonoBehaviour
{
	public static SwipeControlNinja instance;

	public float PredkoscMinimalna = 16f;

	public float MnoznikPredkosci = 34f;

	public float MnoznikPrawoLewoStrzalu = 0.2f;

	private Vector3 dir = Vector3.zero;

	private bool button_down;

	private Vector3 prev_pos;

	private Vector3 finger_start;

	private Vector3 finger_end;

	private Vector3 Kierunek1;

	private float Sila;

	private GameObject pocisk;

	public PilkaNaBlacie KulkaNaBlacie;

	public GameObject Bullet;

	private float respawn_timer;

	private float timer;

	public AnimationCurve Converter;

	private Vector3 armata_orginal;

	private void Awake()
	{
		SwipeControlNinja.instance = this;
	}

	private void Start()
	{
		this.armata_orginal = base.gameObject.transform.position;
		this.KulkaNaBlacie.RespawnBall(1.5f);
	}

	private void Update()
	{
		if (CommonStatus.instance.block)
		{
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			Vector3 pMousePosition = Input.mousePosition;
			pMousePosition.x /= Screen.width;
			pMousePosition.y /= Screen.height;
			// Positions are normalized to 0–1, so a press counts only in the lowest 20% of the
			// screen.
			if (pMousePosition.y < 0.2f)
			{
				this.button_down = true;
				this.timer = Time.time;
			}
		}
		if (Input.GetMouseButton(0) && this.button_down)
		{
			Vector3 pMousePosition = Input.mousePosition;
			pMousePosition.x /= Screen.width;
			pMousePosition.y /= Screen.height;
			RaycastHit hit;
			if (base.collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 10f))
			{
				this.KulkaNaBlacie.Move(hit.point);
				Vector3 position = this.armata_orginal;
				position.x = hit.point.x;
				base.transform.position = position;
				this.finger_start = pMousePosition;
				pMousePosition.y = -0.4f;
				// The start point and timer restart every frame the finger is over the collider,
				// so the timing measures from when the finger left it.
				this.timer = Time.time;
			}
			this.finger_end = pMousePosition;
		}
		if (Input.GetMouseButtonUp(0) && this.button_down)
		{
			this.button_down = false;
			Vector3 pMousePosition = Input.mousePosition;
			pMousePosition.y /= Screen.height;
			if (pMousePosition.y > 0.2f)
			{
				this.Sila = 0f;
				this.Kierunek1 = this.finger_start - this.finger_end;
				this.Sila = Vector3.Distance(this.finger_start, this.finger_end);
				float high_up = pMousePosition.y - 0.2f;
				this.Sila = Time.time - this.timer;
				// The hold time is clamped to 0.2–1.2 s and mapped to 1..0, so faster swipes shoot
				// harder. At 0.45 s the factor is 0.75, giving a speed of 0.75*34+16 = 41.5 with
				// the default fields.
				this.Sila = 1f - (Mathf.Clamp(this.Sila, 0.2f, 1.2f) - 0.2f) / 1f;
				float prawo_lewo = (base.transform.position.x - this.armata_orginal.x) * 0.09f;
				// The sideways aim combines the launcher offset times 0.09 with the reversed swipe
				// x times the multiplier, with forward z fixed at 1 before normalizing.
				this.dir.x = prawo_lewo - this.Kierunek1.x * this.MnoznikPrawoLewoStrzalu;
				this.dir.y = 0f;
				this.dir.z = 1f;
				this.dir.Normalize();
				float predkosc = this.Sila * this.MnoznikPredkosci + this.PredkoscMinimalna;
				predkosc = Mathf.Clamp(predkosc, this.PredkoscMinimalna, 200f);
				float rotation_up = 0f;
				high_up -= 0.1f;
				rotation_up = this.Converter.Evaluate(predkosc);
				// The upward tilt is the curve's angle for the speed plus up to 13.5 degrees for
				// release height; releasing at y 0.7 gives (0.7-0.3)/0.8*13.5 = 6.75 extra
				// degrees.
				rotation_up += Mathf.Clamp(high_up, 0f, 0.8f) / 0.8f * 13.5f;
				this.dir = Quaternion.AngleAxis(-rotation_up, Vector3.right) * this.dir;
				this.dir *= predkosc;
				this.pocisk = (GameObject.Instantiate(this.Bullet) as GameObject);
				this.pocisk.SetActiveRecursively(true);
				this.pocisk.rigidbody.velocity = this.dir;
				this.pocisk.transform.position = base.transform.position;
				this.KulkaNaBlacie.RespawnBall(0f);
			}
		}
	}
}
