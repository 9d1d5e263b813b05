/*
 * Moves a belt platform along x at Predkosc times the timed mode's belt speed. Past x -15 it
 * unregisters itself and every child from the mode and is destroyed 2.5 seconds later.
 */
using UnityEngine;

public class Platforma : MonoBehaviour 
{
	public float Predkosc;
	
	// Update is called once per frame
	void Update () 
	{
		transform.Translate( Vector3.right * Time.deltaTime * Predkosc * GameStatusTA.instance.tasmy_speed );
		
		if ( transform.position.x < -15 )
			Kill();
	}
	
	public void Kill() 
	{
		Transform[] children = GetComponentsInChildren< Transform >();
		
		for ( int a = 0; a != children.Length; a++ )
			GameStatusTA.instance.UnregisterPuszka( children[ a ].gameObject );
		
		Destroy( gameObject, 2.5f );
	}
}
