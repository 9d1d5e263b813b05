/*
 * A physics-driven menu button. When knocked below y -15, it reports its eButtons value to
 * GameStatusMENU.onButton and destroys itself. It also plays its sound on hits and sets
 * CommonStatus.block while moving fast.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour 
{
	public enum eButtons
	{
		Practice,
		Normal,
		TimeAttack,
		HighScores,
		AdsPottery,
		AdsiQuarium,
		AdsSailboat,
		AdsJellyDefense,
		AdsRandom,
		AdsIDPage,
		NinjaMode,
		AdsSkyForce,
		AdsSkyForceReloaded,
		AdsSTB,
		AdsCK3
	}
	
	public eButtons Button;
	
	public bool block_balls = true;
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{	
		// Destroy takes effect at the end of the frame, so onButton is called once and Update does
		// not run on a later frame.
		if(transform.position.y < -15)
		{
			GameStatusMENU.instance.onButton(Button);
		}

		if(transform.position.y < -15)
		{
			Destroy(gameObject);
		}
		
		
		// Above speed 3, a button with block_balls set blocks swipe input through CommonStatus.
		if(rigidbody.velocity.magnitude>3)
			if (block_balls)
			{
				CommonStatus.instance.block = true;
			}
	}
	
	
	void OnCollisionEnter(Collision collision) 
	{
		if(collision.gameObject.tag == "edge")
		{
			
		     if(rigidbody.velocity.magnitude>1)
		     {
			    audio.Play();
		     }
		}
		
		if(collision.gameObject.tag == "ball")
		{
			audio.Play();
			if(Button == MenuButton.eButtons.AdsCK3)
			{
				// An AdsCK3 button hit by a ball loses all its rigidbody constraints and can move
				// freely.
				this.rigidbody.constraints = RigidbodyConstraints.None;
			}
		}
		
		
		
	}
}
