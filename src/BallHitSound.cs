/*
 * Plays this object's audio source whenever a collider tagged ball hits it.
 */
using UnityEngine;

public class BallHitSound : MonoBehaviour 
{
	void OnCollisionEnter(Collision collision) 
	{
		if(collision.gameObject.tag == "ball") 
		{
			audio.Play();
		}
	}
}
