/*
 * Turns a press, drag and release into a thrown ball. A press in the bottom 20% of the screen arms
 * a throw. While the press is held, rays against this object's collider move both this launcher
 * and the table ball to the finger's x. A release above 20% of the screen height builds a velocity
 * from the time since the last drag hit, the launcher's sideways offset, the horizontal drag and
 * the release height. It then spawns a copy of Bullet with that velocity and raises
 * EventBallThrew. The script starts disabled, and game-flow events turn it on or off.
 */
using UnityEngine;
using System;

public class SwipeControlMiniGame : MonoBehaviour {

	public AnimationCurve Converter;
	
	public GameObject Bullet;
	public PilkaNaBlacieMiniGame KulkaNaBlacie;
	public GameObject[] _Colliders;
	

	bool m_bReadyToShoot = false;
	
	float m_fTimer = 0.0f;
	float m_fForce = 0.0f;
	Vector3 m_vInitPos;
	
	// predkosc minimalna
	public float PredkoscMinimalna = 16;
	
		// predkosc przy max mocy
	public float MnoznikPredkosci = 34;
	
	Vector3 m_vFingerStart;
	Vector3 m_vFingerEnd;
	Vector3 m_vThrowDir;
	Vector3 m_vFinalThrowDir = Vector3.zero;
	GameObject m_GOThrewBall;
	
	public float MnoznikPrawoLewoPolozenia = 4f;
	public float MnoznikPrawoLewoStrzalu = 0.2f;
	public static event Action EventBallThrew;
	
	
	void Awake()
	{
		CanHitManager.EventGameOver += EvGameOver;
		CanHitManager.EventStartGame += EvStartGame;
		
		DialogGameOver.EventBtnContinuePressed += EvBtnContinuePressed;
		DialogStagePanel.EventBtnZajawkaPressed += EvGameOver;
		
		DialogGameAdvertise.EventBtnPlayPressed += EvBtnPlayPressed;
	}
	void OnDestroy()
	{
		CanHitManager.EventGameOver -= EvGameOver;
		CanHitManager.EventStartGame -= EvStartGame;
		
		DialogGameOver.EventBtnContinuePressed -= EvBtnContinuePressed;
		DialogStagePanel.EventBtnZajawkaPressed -= EvGameOver;		
		
		DialogGameAdvertise.EventBtnPlayPressed -= EvBtnPlayPressed;		
	}	
	
	// Use this for initialization
	void Start () {
		
		m_vInitPos = gameObject.transform.position;			
		// Input stays off until EvStartGame, EvBtnPlayPressed or EvBtnContinuePressed enables the
		// script.
		enabled = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// sprawdza czy nacisnieto przycisk myszki (czyli dotkniecie ekranu)
		if( Input.GetMouseButtonDown( 0 ) && Time.timeScale > 0 )
		{			
			Vector3 sp = Input.mousePosition;
			sp.x = sp.x / Screen.width;
			sp.y = sp.y / Screen.height;
			
			if( sp.y < 0.2f )
			{
				m_bReadyToShoot = true;
				m_fTimer = Time.time;
			}
		}
	if( Input.GetMouseButton( 0 ) && m_bReadyToShoot )
	{
			Vector3 sp = Input.mousePosition;
			sp.x = sp.x / Screen.width;
			sp.y = sp.y / Screen.height;

			RaycastHit hit = new RaycastHit();
					if( collider.Raycast( Camera.main.ScreenPointToRay( Input.mousePosition ), out hit, 10.0f ) )
			{
					KulkaNaBlacie.Move( hit.point );
					Vector3 vP = m_vInitPos;
					vP.x = hit.point.x;
					
					transform.position = vP;
					m_vFingerStart = sp;
					sp.y = -0.4f;
					// The timer restarts on every frame the ray hits, so the power computed at
					// release depends on the time since the last hit.
					m_fTimer = Time.time;
			}
			
			m_vFingerEnd = sp;
		}
		
			// nastapilo puszczenie przycisku myszki i rzut pilka		
		if( Input.GetMouseButtonUp( 0 ) && m_bReadyToShoot )
		{
			m_bReadyToShoot = false;
			
			Vector3 sp = Input.mousePosition;
			sp.y = sp.y / Screen.height;
			
			// sprawdzamy czy palec powyzej 20% wysokosci
			if( sp.y > 0.2f )
			{
				m_fForce = 0.0f;
			
				m_vThrowDir = m_vFingerStart - m_vFingerEnd;

				m_fForce = Vector3.Distance( m_vFingerStart, m_vFingerEnd );	
				
				float fHighUp = sp.y - 0.2f;							
				
				m_fForce = Time.time - m_fTimer;
				// A shorter time gives more power: 0.2 s or less gives 1, and 1.2 s or more gives
				// 0. For example, 0.7 s gives 1 - (0.7 - 0.2) = 0.5.
				m_fForce = 1.0f - ( Mathf.Clamp( m_fForce, 0.2f, 1.2f ) - 0.2f ) / 1.0f;
				
				// Sideways aim is 0.09 per unit the launcher has moved from its start x, minus the
				// horizontal drag times MnoznikPrawoLewoStrzalu. z is fixed at 1 before
				// normalizing.
				float fPrawoLewo = (transform.position.x - m_vInitPos.x) * 0.09f ;
				m_vFinalThrowDir.x = fPrawoLewo - m_vThrowDir.x * MnoznikPrawoLewoStrzalu;
				m_vFinalThrowDir.y = 0f;
				m_vFinalThrowDir.z = 1f;
				
				m_vFinalThrowDir.Normalize();
				
				// USTAWIENIE SIŁY TESTOWE
				m_fForce = ( m_fForce * MnoznikPredkosci ) + PredkoscMinimalna;
				
				// ograniczenie siły na wszelki wypadek
				m_fForce = Mathf.Clamp( m_fForce, PredkoscMinimalna, 200.0f);
				float fRotationUp = 0.0f;
				fHighUp-=0.1f;
				fRotationUp =Converter.Evaluate(m_fForce);
				
				// The tilt is the Converter curve at the final speed plus up to 13.5 degrees from
				// release height. fHighUp is the height minus 0.3, clamped to 0 to 0.8, so
				// releasing at 0.7 adds 0.4 / 0.8 * 13.5 = 6.75 degrees.
				fRotationUp+=(Mathf.Clamp(fHighUp , 0.0f, 0.8f)/0.8f)*(13.5f);
				
				// In Unity a negative angle about the x axis tips forward upward.
				m_vFinalThrowDir = Quaternion.AngleAxis(-fRotationUp, Vector3.right) * m_vFinalThrowDir;
				m_vFinalThrowDir *= m_fForce;
				
				// The copy gets its velocity, is moved to the launcher, and takes the table ball's
				// texture.
				m_GOThrewBall = (GameObject)Instantiate( Bullet, Vector3.right * 10, Quaternion.identity );
				m_GOThrewBall.rigidbody.velocity = m_vFinalThrowDir;	
				m_GOThrewBall.transform.position = transform.position;
				m_GOThrewBall.renderer.material.SetTexture( "_MainTex", KulkaNaBlacie.BallTexture );
				
				// Listeners such as the table ball's EvBallThrew respawn the ball for the next
				// throw.
				if( EventBallThrew != null ) EventBallThrew();
				
			}
		}
		
	}
	
	
	void EvBtnBackToMainMenuPressed()
	{
		enabled = false;
	}	
	
	void EvGameOver()
	{
		// This handler also runs for the stage panel button; clearing the flag cancels a throw in
		// progress.
		m_bReadyToShoot = false;
		enabled = false;
		for(int i = 0; i < _Colliders.Length; i++)
			_Colliders[i].SetActive( false );
		
	}
	
	
	void EvBtnContinuePressed()
	{
		enabled = true;
		for(int i = 0; i < _Colliders.Length; i++)
			_Colliders[i].SetActive( true );
		
	}
	
	void EvBtnPlayPressed()
	{
		enabled = true;
	}	
	
	void EvStartGame( int nPlayTime )
	{
		enabled = true;
	}	
}
