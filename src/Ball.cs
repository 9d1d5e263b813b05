/*
 * Spins a thrown ball with a small random torque until its first contact, counts its hits by tag
 * for achievements, reports can hits in ninja mode, and destroys the ball once it falls below y
 * -30.
 */
using UnityEngine;


public class Ball : MonoBehaviour
{
	Vector3 random_torque;
	
	bool wall_hit = false;
	
	bool can_hit = false;
	
	int m_nNumHitCans = 0;
	int hide_counter = -1;
	
	public int NumHitCans 
	{
		get { return m_nNumHitCans; }
		set { m_nNumHitCans = value; }
	}
	
	// Use this for initialization
	void Start () 
	{
		random_torque = Random.onUnitSphere * 0.2f;
	}

	void Hide() 
	{
		// Hide only starts a countdown; Update decrements it and deactivates the ball on the third
		// following frame.
		hide_counter = 3;
	}
	
	// Update is called once per frame
	void Update ()
	{
		rigidbody.AddTorque( random_torque );
		
		if ( hide_counter > 0 )
		{
			hide_counter--;
			
			if ( hide_counter == 0 )
				gameObject.SetActiveRecursively( false );
		}
		
		if ( transform.position.y < -30 )
		{
			if ( GameStatusPractice.instance )
				GameStatusPractice.instance.DisposeBall();
			
			Destroy( gameObject );
		}
	}
	
	void OnCollisionEnter( Collision collision )
	{
		random_torque = Vector3.zero;	
		
		if ( collision.gameObject.tag == "wall" )
		{
			wall_hit = true;
			audio.Play();
		}
		else if ( collision.gameObject.tag == "edge" )
		{
			Achievements.EdgeHitNo++;
		}
		else if ( collision.gameObject.tag == "shelf" )
		{
			audio.Play();
			Achievements.EdgeHitNo++;
		}
		else if ( collision.gameObject.tag == "ball" )
		{
			Achievements.instance.HitBall++;
			
			if ( wall_hit )
				Achievements.instance.WallBallHit();
		}
		
		if ( GameStatusNinja.instance )
		{
			Puszka p = collision.gameObject.GetComponent< Puszka >();
			
			if ( p )
			{
				// Runs on every new contact with a can, so a ball that bounces off the same can
				// twice scores its Points twice.
				GameStatusNinja.instance.CanHit( p.Points );
				can_hit = true;
			}
		}
	}
}
