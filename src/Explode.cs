/*
 * Prespawns a hidden effect object. On the first ball hit it shows the effect here, counts a bomb
 * hit for achievements, optionally pushes nearby rigidbodies and optionally parks the bomb out of
 * view.
 */
using UnityEngine;

public class Explode : MonoBehaviour 
{
	public GameObject fx;
	
	public bool ExplodeForce = true;
	
	bool boom = false;
	
	public bool Znika = true;
	
	Vector3 s;
	
	GameObject light_object;
	
	GameObject fx_obj;
	
	// Use this for initialization
	void Start () 
	{
		fx_obj = ( GameObject )Instantiate( fx, transform.position, Quaternion.identity );
		
		Light l = fx_obj.GetComponentInChildren< Light >();
		
		fx_obj.SetActiveRecursively( false );
	}
	
	void Update() 
	{
	}
	
	void OnCollisionEnter( Collision collision )
	{
		if ( !boom )
		// ball is hitting us
		if ( collision.gameObject.tag == "ball" )
			Bum();
	}
	
	[ ContextMenu( "Bum" ) ]
	void Bum() 
	{
		fx_obj.transform.position = transform.position;
		fx_obj.SetActiveRecursively( true );
		
		Achievements.instance.BombHitNo++;
		
		// Explosion force?
		if ( ExplodeForce )
		{
			// Every rigidbody within 5 units, except this one, gets force 4000 with radius 6 and
			// upward modifier 1.
			Collider[] theColliders = Physics.OverlapSphere( transform.position, 5 );
			for (int i=0 ; i != theColliders.Length ; i++) 
			{
				Collider curCollider = theColliders[i];
				if (curCollider.rigidbody && curCollider.transform != transform) 
				{
					curCollider.rigidbody.AddExplosionForce(4000, transform.position, 6, 1 );
				}
			}
		}
		
		// Perhaps we should destroy it
		if ( Znika )
		{
			rigidbody.velocity = Vector3.zero;
			// Zeroed velocity and a far position take the bomb out of play without destroying it.
			transform.position = new Vector3( 20, -10, 0 );
		}
		
		boom = true;
	}
}
