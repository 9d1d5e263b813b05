/*
 * Only holds inspector-assigned sound, particle emitters and objects; no behavior.
 */
using UnityEngine;

public class FXManager : MonoBehaviour 
{
	public AudioClip A1;
	
	public ParticleEmitter P1;	
	public ParticleEmitter P2;
	
	public Object[] FX1;
}
