/*
 * Plays this object's audio source on every collision, whatever hits it.
 */
using UnityEngine;

public class BoxHitSound : MonoBehaviour 
{
	void OnCollisionEnter(Collision collision) 
	{
		audio.Play();
	}
}
