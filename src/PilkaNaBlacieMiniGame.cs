/*
 * Controls the ball resting on the table before a throw, and its shadow. Awake caches components
 * and subscribes to throw, start, game-over and continue events, and OnDestroy unsubscribes them.
 * Start moves the rest position to the screen's left edge. RespawnBall returns the ball there and
 * pushes it right. The swipe control calls Move so the ball follows the finger. Update keeps the
 * shadow at its starting height under the ball, and after game over lets the ball drop before the
 * script disables itself.
 */
using UnityEngine;

public class PilkaNaBlacieMiniGame : MonoBehaviour {


	public GameObject Cien;
	public SphereCollider _Collider;
	
	Texture m_COBallTexture = null;
	Transform m_COBallTransform = null;
	Transform m_COShadowTransform = null;
	Rigidbody m_CORigidbody = null;
	bool m_bGameOver = false;
	float m_fInitPosY = 0.0f;
	Vector3 m_vOrginalBallPosition = Vector3.zero;
	
	public Texture BallTexture { get{ return m_COBallTexture; } }
	
	void Awake()
	{
		m_COBallTexture = renderer.material.GetTexture( "_MainTex" );
		
		m_COBallTransform = transform;		
		m_COShadowTransform = Cien.transform;		
		m_CORigidbody = rigidbody;
		
		SwipeControlMiniGame.EventBallThrew += EvBallThrew;
		CanHitManager.EventStartGame += EvStartGame;
		CanHitManager.EventGameOver += EvGameOver;
		DialogGameOver.EventBtnContinuePressed += EvBtnContinuePressed;	
	}
	void OnDestroy()
	{
		SwipeControlMiniGame.EventBallThrew -= EvBallThrew;
		CanHitManager.EventStartGame -= EvStartGame;
		CanHitManager.EventGameOver -= EvGameOver;
		DialogGameOver.EventBtnContinuePressed -= EvBtnContinuePressed;	
	}	
	
	void Start()
	{
		// The shadow's starting height is the floor height that Update holds it at.
		m_fInitPosY = m_COShadowTransform.position.y;
		
		Vector3 vCameraPosition = Camera.main.transform.position;
		
		m_vOrginalBallPosition = m_COBallTransform.position;
		m_vOrginalBallPosition.x = vCameraPosition.x;
		
		float fDistance = (m_vOrginalBallPosition - vCameraPosition).magnitude;
		
		// Screen x 0 is the left edge. Setting the depth to the ball's distance from the camera
		// and converting back gives the world x of that edge at the ball's depth.
		Vector3 vP = Camera.main.WorldToScreenPoint( m_vOrginalBallPosition );
		vP.x = 0.0f;

	
		vP.z = fDistance;
		
		m_vOrginalBallPosition.x = Camera.main.ScreenToWorldPoint( vP ).x;
		
		m_COBallTransform.position = m_vOrginalBallPosition;

	}

	
	void Update ()
	{
		if( m_bGameOver == false )
		{
			Vector3 vP = m_COBallTransform.position;
			vP.y = m_fInitPosY;
			
			m_COShadowTransform.position = vP;
		}	
		else	
		{
			Vector3 vP = m_COBallTransform.position;
			
    		// After game over the shadow sits half the collider radius minus 0.01 below the ball's
    		// centre, but never above its starting height.
    		vP += Vector3.down * (_Collider.radius / 2f - 0.01f);
			
    		if (vP.y > m_fInitPosY ) vP.y = m_fInitPosY;
			
			m_COShadowTransform.position = vP;
			
			// Below -14 the ball counts as fallen; disabling stops this Update until
			// EvBtnContinuePressed enables it again.
			if( m_COBallTransform.position.y < -14.0f )
				enabled = false;
		}
	}
	
	
    // metoda przywracajaca pile na miejsce startu
    public void RespawnBall()
    {
		gameObject.SetActiveRecursively( true );
		
		Cien.SetActiveRecursively( true );
		m_COBallTransform.position = m_vOrginalBallPosition;
		
		m_CORigidbody.velocity = Vector3.zero;
    	m_CORigidbody.angularVelocity = Vector3.zero;
		
		// Motion is zeroed first, so each respawn starts the ball rolling right from rest.
		m_CORigidbody.AddForce( Vector3.right * 230.0f );
    }
	
	
	
	
	/// <summary>
	/// Callers pass a Vector3 hit point, which converts implicitly and drops z; the ball takes its
	/// x and keeps its rest height and current z.
	/// </summary>
	public void Move( Vector2 p )
	{    		
		Vector3 vP = m_COBallTransform.position;
		vP.x = p.x;
		vP.y = m_vOrginalBallPosition.y;
		
		m_COBallTransform.position = vP;
	}
	
	
	void EvBallThrew()
	{
		RespawnBall();

	}	
	
	void EvStartGame( int nPlayTime )
	{
		RespawnBall();
	}
	
	void EvGameOver()
	{
		m_bGameOver = true;
		// VelocityChange adds 2.5 units per second forward no matter what the mass is.
		m_CORigidbody.AddForce( Vector3.forward * 2.5f, ForceMode.VelocityChange ); 
	}
	
	void EvBtnContinuePressed()
	{
		m_bGameOver = false;
    	enabled = true;
		
		RespawnBall();		
	}	
	
	
}
