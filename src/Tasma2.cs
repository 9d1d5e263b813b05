/*
 * Conveyor trigger: every physics step, each rigidbody inside moves Predkosc units per second
 * along +x; in timed mode the component removes itself at game over.
 */
using UnityEngine;

public class Tasma2 : MonoBehaviour 
{
	public float Predkosc = 2.0f;
	
	// Use this for initialization
	void Start() 
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if ( GameStatusTA.instance )
			if ( GameStatusTA.instance.game_over )
				Destroy( this );
	}
	
	void OnTriggerStay( Collider other )
	{
		if ( other.attachedRigidbody )
			other.attachedRigidbody.MovePosition( other.attachedRigidbody.position + Vector3.right * Time.deltaTime * Predkosc );
	}
}
