/*
 * Runs a slow-motion effect when a ball enters its trigger: Time.timeScale follows the curve
 * TheTime times a base scale of 2 or 1.8 for CzasTrwania real seconds, then the base scale is
 * restored and the object destroys itself.
 */
using UnityEngine;

public class BulletTime : MonoBehaviour 
{
	public bool NormalMode = true;
	
	bool on_run = false;
	
	public AnimationCurve TheTime;
	
	public float CzasTrwania;
	public float StartDelay;
	
	float timer = 0;
	
	float orginal_timescale;
	
	// Use this for initialization
	void Start () 
	{
		if ( NormalMode )
			orginal_timescale = 2;
		else
			orginal_timescale = 1.8f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if ( CommonStatus.instance.block ) 
			return;
			
		if ( on_run ) 
		{
			Time.timeScale = ( orginal_timescale ) * TheTime.Evaluate( timer );
		
			// Scaled deltaTime divided by timeScale gives the real elapsed time, e.g. 0.01 at
			// scale 0.5 adds 0.02, so CzasTrwania counts real seconds.
			if ( Time.timeScale > 0 )
				timer += Time.deltaTime / Time.timeScale;
		
			// Time's over
			if ( timer >= CzasTrwania ) 
			{
				on_run = false;
				Time.timeScale = orginal_timescale;
				timer = 0;
								
				// Remove the bonus just to make it look cool
				Destroy( gameObject );
			}
		}	
	}
	
	void OnTriggerEnter( Collider other )
	{
		if ( NormalMode )
		{
			if ( UnityEngine.Random.value > 0.8f )
			{
				if ( !on_run )
				{
					// If the ball is the one flying up
					if ( other.gameObject.tag == "ball" )
					{
						// Make sure that the ball is flying up to trigger slowmo
						if ( other.gameObject.transform.position.y < ( transform.position.y ) )
						{
							on_run = true;
						
							collider.enabled = false;
							transform.parent = null;
						
							// Starting below zero means the curve is evaluated at negative times
							// for the first StartDelay seconds.
							timer = -StartDelay;
						}
					}
				}
			}
		}
		else
		{
			if ( other.gameObject.tag == "ball" )
			{
				on_run = true;
						
				collider.enabled = false;
				transform.parent = null;
						
				timer = -StartDelay;
			}
		}
	}
}
