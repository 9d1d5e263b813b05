/*
 * Registers a can with each present game mode and randomizes its mass between 6.5 and 7.5. On a
 * ball hit it spawns its effect, sets was_hit and counts an achievement.
 */
using UnityEngine;

public class Puszka : MonoBehaviour 
{
	public int Points = 1;
	
	public GameObject fx;
	
	int boom = 0;
	
	[ HideInInspector ]
	public bool was_hit = false;
	
	// Use this for initialization
	void Start () 
	{
		if ( GameStatusNormal.instance )
			GameStatusNormal.instance.RegisterPuszka( gameObject );
		
		if ( GameStatusTA.instance )
			GameStatusTA.instance.RegisterPuszka( gameObject );
		
		if ( GameStatusNinja.instance )
			GameStatusNinja.instance.RegisterPuszka( gameObject );
		
		rigidbody.mass = Random.Range( 6.5f, 7.5f );
		rigidbody.angularDrag = 0;
		
		rigidbody.maxAngularVelocity = 7f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if ( boom > 0 )
			boom--;
	}
	
	void OnCollisionEnter( Collision collision )
	{
		if ( boom <= 0 )
		// ball is hitting us
		if ( collision.gameObject.tag == "ball" )
		{
			// BUMM
			Bum();
			was_hit = true;
			
			Achievements.instance.CansHit++;
		}
	}
	
	public void Bum() 
	{
		if ( fx != null )
			Instantiate( fx, transform.position, Quaternion.identity );

		// Blocks further ball hits for 30 frames, counted down in Update, so the length of the
		// cooldown depends on the frame rate.
		boom = 30;
	}
}
