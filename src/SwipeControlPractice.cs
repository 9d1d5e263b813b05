/*
 * Turns a drag-and-release gesture into a launched bullet: a press must begin in the bottom fifth
 * of the screen, dragging over this object's collider slides the launcher and ball sideways, and
 * releasing above that strip fires. Speed comes from how quickly the finger leaves the collider,
 * direction from the launcher offset and sideways swipe, and elevation from a curve plus release
 * height. Input is ignored while CommonStatus.block is set, as TimeUp does.
 */
using System;
using UnityEngine;

public class SwipeControlPractice : MonoBehaviour
{
	public static SwipeControlPractice instance;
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
	
	public Strzalka linia;
	private Vector3 dir = Vector3.zero;
	
	public float PredkoscMinimalna = 16;
	public float MnoznikPredkosci = 34;
	public float MnoznikPrawoLewoStrzalu = 0.2f;
	
	private void Awake ()
	{
		instance = this;
	}
	
	private void Start ()
	{
		armata_orginal = this.gameObject.transform.position;
		KulkaNaBlacie.RespawnBall (1.5f);
	}
	

	private void Update ()
	{
		if (CommonStatus.instance.block == true)
		{
			return;
		}
		
		if (Input.GetMouseButtonDown (0))
		{
			Vector3 pos = Input.mousePosition;
			pos.x /= Screen.width;
			pos.y /= Screen.height;
			
			if (pos.y < 0.2f)
			{
				button_down = true;
				timer = Time.time;
			}
		}
		
		if (Input.GetMouseButton (0) && button_down == true)
		{
			Vector3 pos = Input.mousePosition;
			pos.x /= Screen.width;
			pos.y /= Screen.height;
			RaycastHit hit;
			hit = new RaycastHit ();
			
			if (collider.Raycast (Camera.main.ScreenPointToRay (Input.mousePosition), out hit, 10))
			{
				KulkaNaBlacie.Move ((Vector2)hit.point);
				
				Vector3 new_pos = armata_orginal;
				new_pos.x = hit.point.x;
				transform.position = new_pos;
				
				linia.UpdateStartPos ();
				
				finger_start = pos;
				
				pos.y = -0.4f;
				// timer restarts while the finger is over the collider, so power measures the time
				// since the finger left it.
				timer = Time.time;
			}
			
			linia.UpdateEndPos ();
			finger_end = pos;
		}
		
		if (Input.GetMouseButtonUp (0) && button_down == true)
		{
			button_down = false;
			
			Vector3 pos = Input.mousePosition;
			pos.y /= Screen.height;
		
			if (pos.y > 0.2f)
			{
				Sila = 0f;
				Kierunek1 = finger_start - finger_end;
				Sila = Vector3.Distance (finger_start, finger_end);
				float high_up = pos.y - 0.2f;
				
				Sila = Time.time - timer;
				// Elapsed time is clamped to 0.2 to 1.2 seconds and mapped to power 1 down to 0:
				// 0.7 seconds gives 0.5, and with default multipliers a speed of 0.5 × 34 + 16 =
				// 33.
				Sila = 1 - (Mathf.Clamp (Sila, 0.2f, 1.2f) - 0.2f) / (1.0f);
				
				float pozycja_armaty = transform.position.x - armata_orginal.x;
				pozycja_armaty *= 0.09f;
				
				dir.x = pozycja_armaty - Kierunek1.x * MnoznikPrawoLewoStrzalu;
				dir.y = 0f;
				dir.z = 1f;
				dir.Normalize ();
				
				float velocity = Sila * MnoznikPredkosci + PredkoscMinimalna;
				velocity = Mathf.Clamp (velocity, PredkoscMinimalna, 200f);
				
				float rotation_up = 0f;
				
				high_up -= 0.1f;
				
				rotation_up = Converter.Evaluate (velocity);
				// Release height adds up to 13.5 degrees: releasing at y = 0.7 gives 0.4 / 0.8 ×
				// 13.5 = 6.75 degrees on top of the curve value.
				rotation_up += Mathf.Clamp (high_up, 0f, 0.8f) / 0.8f * 13.5f;
				
				// A negative angle about the x axis tilts the forward direction upward.
				dir = Quaternion.AngleAxis (-rotation_up, Vector3.right) * dir;
				dir *= velocity;
				
				pocisk = (GameObject)Instantiate (Bullet);
				pocisk.SetActiveRecursively (true);
				pocisk.rigidbody.velocity = dir;
				pocisk.transform.position = (transform.position);
				KulkaNaBlacie.RespawnBall (0);
				
				linia.Release ();
			}
		}
	}
}
