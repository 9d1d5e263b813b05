/*
 * Turns a press that starts in the bottom fifth of the screen into a throw. While the press is
 * held, a ray through the pointer that hits this object's collider slides this object and
 * KulkaNaBlacie along x and restarts the timer. Releasing above that fifth spawns Bullet with a
 * velocity built from hold time, sideways offset, swipe and release height. It then takes a ball
 * from GameStatusNormal.instance and respawns the table ball, and BonusBall gives a ball back.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwipeControl : MonoBehaviour {

	public static SwipeControl	instance;

	private Vector3 dir = Vector3.zero;
	private bool	button_down;
	private Vector3	prev_pos;
	private Vector3	Kierunek1;
	private float	Sila;
	public float PredkoscMinimalna = 16f;
	public float MnoznikPredkosci = 34f;
	public float MnoznikPrawoLewoPolozenia = 4f;
	public float MnoznikPrawoLewoStrzalu = 0.2f;
	private GameObject	pocisk;
	private List<GameObject>	pociski;
	public PilkaNaBlacie	KulkaNaBlacie;
	public GameObject		Bullet;
	private float respawn_timer;
	private float			timer;
	public AnimationCurve Converter;
	private Vector3			finger_start;
	private Vector3			finger_end;
	private Vector3			armata_orginal;
	private float			d_predkosc;
	private float			d_wysokosc;

	void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	void Start () 
	{
		armata_orginal = gameObject.transform.position;
		
		KulkaNaBlacie.RespawnBall(1.5f);
	}
	
	// Update is called once per frame
	void Update () {

		// No input while blocked or with no balls left.
		if( CommonStatus.instance.block )
			return;

		if( GameStatusNormal.instance.BallsNo_Local == 0 )
			return;

		if(Input.GetMouseButtonDown(0))
		{
			Vector3 pMousePosition = Input.mousePosition;
			pMousePosition.x /= Screen.width;
			pMousePosition.y /= Screen.height;
			if( pMousePosition.y < 0.2f )
			{
				button_down = true;
				timer = Time.time;
				
			}
		}
		if(Input.GetMouseButton(0) && button_down)
		{
			Vector3 pMousePosition = Input.mousePosition;

			//Przeliczenie pozycji myszy z px na Screen.witdth i Screen.height czyli od 0 do 1 oba
			pMousePosition.x /= Screen.width;
			pMousePosition.y /= Screen.height;
			
			//Zerujemy RayCastHita do wygodniejszej pracy
			RaycastHit hit;
			hit = new RaycastHit();
			
			//Puszczamy promien od kamery przez pozycje myszy i sprawdzamy czy trafil w collider obiektu ktorego skrypt zostal poddany testowi
			if (this.collider.Raycast (Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 10f))
			{
				KulkaNaBlacie.Move(hit.point);
				Vector3 np = armata_orginal;
				np.x = hit.point.x;
				transform.position = np;
				finger_start = pMousePosition;
				pMousePosition.y = -0.4f;
				timer = Time.time;
			}
			finger_end = pMousePosition;			
		}
		
		if(Input.GetMouseButtonUp(0) && button_down)
		{
			button_down = false;
			Vector3 pMousePosition = Input.mousePosition;
			pMousePosition.y /= Screen.height;
			// A release inside the bottom fifth cancels the throw.
			if( pMousePosition.y > 0.2f )
			{
				Sila = 0;
				Kierunek1 = (finger_start - finger_end);
				Sila = Vector3.Distance(finger_start, finger_end);
				float high_up = (pMousePosition.y - 0.2f);
				Sila = Time.time-timer;
					
				// Uses the scaled time since the timer: 0.2 s or less maps to 1 and 1.2 s or more
				// to 0, so 0.5 s gives 0.7.
				Sila = 1f - ((Mathf.Clamp( Sila, 0.2f, 1.2f) -0.2f) / (1f));
				
				// Sideways aim combines the cannon's x offset from its start, times 0.09, with the
				// swipe's x; z is fixed at 1 before normalizing.
				float prawo_lewo = (transform.position.x - armata_orginal.x) * 0.09f;
				
				dir.x = prawo_lewo - Kierunek1.x * MnoznikPrawoLewoStrzalu;
				dir.y = 0;
				dir.z = 1f;
				dir.Normalize();
				float predkosc = (Sila * MnoznikPredkosci + PredkoscMinimalna );
				
				// With the default multipliers a strength of 0.7 gives 0.7*34+16 = 39.8, held
				// between PredkoscMinimalna and 200.
				predkosc = Mathf.Clamp( predkosc, PredkoscMinimalna, 200f);
				
				float rotation_up = 0f;
				high_up -= 0.1f;
				rotation_up = Converter.Evaluate(predkosc);
				// Elevation comes from the Converter curve at that speed plus up to 13.5 degrees
				// from release height; a release at 0.7 gives high_up 0.4 and adds 6.75 degrees.
				// The negative angle about the right axis tilts the forward direction upward.
				rotation_up += Mathf.Clamp(high_up, 0f, 0.8f) / 0.8f * 13.5f;
				dir = Quaternion.AngleAxis( -rotation_up, Vector3.right) * dir;
	
				dir *= predkosc;
				
				pocisk = (GameObject) Instantiate( Bullet );
				pocisk.rigidbody.velocity = dir;
				pocisk.transform.position = transform.position;

				// The bullet copies the table ball's texture.
				pocisk.renderer.material.SetTexture("_MainTex", KulkaNaBlacie.renderer.material.GetTexture("_MainTex"));

				// GameStatusNormal reads these counters for the perfect-clear and loss checks.
				GameStatusNormal.instance.BallsNo_Local--;
				GameStatusNormal.instance.balls_used++;
				
				GameStatusNormal.instance.BallThrow();
                KulkaNaBlacie.RespawnBall(0f);
			}
		}
	}
	//-------------------------------------------------------------------------
	public void BonusBall()
	{
		GameStatusNormal.instance.BallsNo_Local++;
		GameStatusNormal.instance.extra_balls++;
		
		if( GameStatusNormal.instance.BallsNo_Local == 1 )
		{
			KulkaNaBlacie.RespawnBall(0f);
		}

		if(GameStatusNormal.instance)
			GameStatusNormal.instance.UpdateGUI();
	}
}
