/*
 * Keeps a shadow object Cien under the ball at a fixed height while the ball is above y -0.6, and
 * hides it below that. RespawnBall resets the ball and after a delay pushes it in with a random
 * spin, and Move slides it along x at rest height.
 */
using UnityEngine;

public class PilkaNaBlacie : MonoBehaviour 
{
	public GameObject Cien;
			
	float org_y;
	
	Vector3 orginal_ball_position;
	
	// Use this for initialization
	void Start () 
	{
		org_y = Cien.transform.position.y;
		
		orginal_ball_position = transform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
		Vector3 p = transform.position;
		
		if ( p.y > -0.6f )
		{
			if ( !Cien.activeSelf )
				Cien.SetActive( true );
			
			p.y = org_y;
		
			Cien.transform.position = p;
		}
		else
		{
			if ( Cien.activeSelf )
				Cien.SetActive( false );
		}
	}
	
	public void RespawnBall( float delay )
	{
		if ( GameStatusNormal.instance )
		{
			// Nadaj teksture ostatniej kuli
			if ( GameStatusNormal.instance.BallsNo_Local == 1 )
				renderer.material.SetTexture( "_MainTex", GameStatusNormal.instance.LastBallTexture );
			
			if ( GameStatusNormal.instance.BallsNo_Local > 0 || !GameStatusNormal.instance )
			{
				gameObject.SetActiveRecursively( true );
				Cien.SetActiveRecursively( true );
				
				transform.position = orginal_ball_position;
			
				Invoke( "DelayedWjazd", delay );
			}
			else
			{
				gameObject.SetActiveRecursively( false );
				Cien.SetActiveRecursively( false );
			}
		}
		else
		{
			gameObject.SetActiveRecursively( true );
			Cien.SetActiveRecursively( true );
			
			transform.position = orginal_ball_position;
			
			Invoke( "DelayedWjazd", delay );
		}
	}
	
	void DelayedWjazd()
	{
		transform.Rotate(Random.onUnitSphere, Random.value * 300 );
		
		// Mac builds push harder: 600 to the right with up to 120 sideways, against 260 and 60
		// elsewhere.
		if ( CommonStatus.instance.MacVersion )
			rigidbody.AddForce( Vector3.right * 600 + Vector3.forward * Random.Range( -120f, 120f ) );
		else
			rigidbody.AddForce( Vector3.right * 260 + Vector3.forward * Random.Range( -60f, 60f ) );
		
	}
	
	public void Move( Vector2 p )
	{
		Vector3 v = transform.position;
		v.x = p.x;
		// Only x follows the input; y resets to the rest height and z is kept.
		v.y = orginal_ball_position.y;
		transform.position = v;
	}
}
