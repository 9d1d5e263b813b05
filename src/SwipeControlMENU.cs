/*
 * Swipe-to-throw launcher for the menu. A press in the bottom fifth of the screen arms it, and
 * dragging over this object's collider slides the launcher and the resting ball along x. Releasing
 * above that band spawns Bullet with a velocity built from swipe timing, side offset and release
 * height. Throws are then blocked for 1.6 s while the ball respawns, and a tutorial prompt repeats
 * every 7 s until the first throw.
 */
using UnityEngine;

public class SwipeControlMENU : MonoBehaviour 
{
	private bool button_down = false;
	private Vector3 prev_pos;
	private Vector3 dir = Vector3.zero;
	private Vector3 finger_start;
	private Vector3 finger_end;
	private Vector3 Kierunek1;
	private float Sila = 0;
 	
	private GameObject pocisk;
	public PilkaNaBlacie KulkaNaBlacie;

	// Zmienne z Unity
	public GameObject Bullet;		
	
	private float respawn_timer = 0;
	
	
	private float timer = 0;
	public AnimationCurve Converter;
	private Vector3 armata_orginal;
		
	public float PredkoscMinimalna = 16.0f;
	public float MnoznikPredkosci = 34.0f;
	public float MnoznikPrawoLewoPolozenia = 4.0f;
	public float MnoznikPrawoLewoStrzalu = 0.2f;
	
	private float d_predkosc;
	private float d_wysokosc;
	
	// Zmienne prywatne
	private float block_throw_timer = 0;
	
	
	public static SwipeControlMENU instance;
		

	public Camera GUICamera;
	public GameObject Tutorial;
	private bool abort_tutorial;
	
	void Awake()
	{
		instance = this;
	}

	
	// Use this for initialization
	void Start () 
	{
		armata_orginal = gameObject.transform.position;
		KulkaNaBlacie.RespawnBall(1.5f);
		
		
		Invoke("RunTutorial", 10);
		
	}

	void RunTutorial()
	{
		if(abort_tutorial) return;
		
		// Projects the ball from the main camera into GUICamera space at z 1, so the prompt
		// appears over the ball.
		Vector3 wandpos = Camera.main.WorldToScreenPoint(KulkaNaBlacie.transform.position);		
		GameObject tut = (GameObject)Instantiate(Tutorial);
		wandpos = GUICamera.ScreenToWorldPoint(wandpos);		
		wandpos.z = 1;
		tut.transform.position = wandpos;
		
		Invoke("RunTutorial", 7);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (CommonStatus.instance.block) return;		
		if ( block_throw_timer > 0 )
		{
			block_throw_timer -= Time.deltaTime;
			return;
		}
				
		if ( Input.GetMouseButtonDown( 0 ))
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
		
	    if (Input.GetMouseButton(0) && button_down )
		{
		 	 Vector3 pos = Input.mousePosition;
			 pos.x /= Screen.width;
			 pos.y /= Screen.height;
		
			
			 RaycastHit hit = new RaycastHit();
			
    		 // Every drag frame over the collider restarts timer, so the throw timing counts only
    		 // from leaving the collider until release.
    		 if (collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 10.0f))
       		 {
			 	KulkaNaBlacie.Move(hit.point);
				Vector3 p = armata_orginal;
				p.x = hit.point.x;
				transform.position=p;
			 
				finger_start = pos;
				// Only the x components of finger_start and finger_end feed the throw direction.
				pos.y = -0.4f;
			
				timer = Time.time;
			 }
			
			finger_end = pos;
		}
		
	    if (Input.GetMouseButtonUp(0) && button_down)
		{
		 	button_down = false;
			
			Vector3 pos = Input.mousePosition;
			 pos.y /= Screen.height;
			
			if (pos.y > 0.2f && pos.y>0.2f)
			{
			
				Sila = 0;

				// Czas wyliczmy
		   		Kierunek1 = finger_start - finger_end;
				
				Sila = Vector3.Distance(finger_start,finger_end);
				float Wysokosc = (pos.y - 0.2f);
				
				// With the default multipliers, a 0.5 s flick gives Sila = 1 - (0.5 - 0.2) = 0.7
				// and a speed of 0.7 * 34 + 16 = 39.8. A flick of 0.2 s or less gives 50, and one
				// of 1.2 s or more gives 16.
				Sila = Time.time - timer;
				
				// przeskalowanie
				Sila = 1.0f - (Mathf.Clamp(Sila, 0.2f , 1.2f) - 0.2f)/1.0f;
				
				// Side aim combines the launcher's offset from its start, at 0.09 per unit, with
				// horizontal swipe drift, then is normalized against z = 1.
				float prawo_lewo = (transform.position.x - armata_orginal.x) * 0.09f;
		
				dir.x = prawo_lewo - Kierunek1.x * MnoznikPrawoLewoStrzalu;
				dir.y = 0;
				dir.z = 1;
				dir.Normalize();

				float predkosc = Sila * MnoznikPredkosci  + PredkoscMinimalna;
				
				predkosc = Mathf.Clamp(predkosc, PredkoscMinimalna, 200);
				
				float rotation_up = 0;
				
				Wysokosc -= 0.1f;
				
				// Converter maps speed to a base pitch in degrees, and release height adds up to
				// 13.5. For example, releasing at 0.7 of screen height gives Wysokosc 0.4, which
				// adds 6.75 degrees; the negative angle about x pitches the throw up.
				rotation_up =  Converter.Evaluate(predkosc);
				rotation_up += ( Mathf.Clamp(Wysokosc, 0, 0.8f) /0.8f) * 13.5f;

				dir = Quaternion.AngleAxis(-rotation_up, Vector3.right) * dir;

				dir *= predkosc;

				pocisk = (GameObject)Instantiate(Bullet);

				pocisk.SetActiveRecursively(true);

				 pocisk.rigidbody.velocity = dir;
				 pocisk.transform.position=this.transform.position;
				
				// The ball respawn and the throw block share the same 1.6 s. abort_tutorial makes
				// any pending RunTutorial return without spawning a prompt.
				KulkaNaBlacie.RespawnBall(1.6f);
				block_throw_timer = 1.6f;
				
				abort_tutorial = true;
			}
		}

	}
}
