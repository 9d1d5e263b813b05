/*
 * On start, sets the named animation state's normalized playback speed from the speed field.
 */
using UnityEngine;

public class AnimSpeedControl : MonoBehaviour {
	
	public string Nazwa="Light";
	
	 public float speed = 0.05f;
	
	void Start () 
	{	
		
		animation[Nazwa].normalizedSpeed = speed;
	}
	
}
