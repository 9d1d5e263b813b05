/*
 * Applies a pickup's effects when a ball first touches it: each true flag calls the matching
 * effect on whichever mode singleton exists, so several flags can fire together, while practice
 * mode ignores the flags and always gets BonusPlus10.
 */
using UnityEngine;

public class Bonus : MonoBehaviour 
{
	public bool ExtraBall = false;
	
	public bool Matrix = false;
	
	public bool Plus5 = false;
	public bool Minus5 = false;
	
	public bool Bonus2x = false;
	public bool Bonus4x = false;
	
	public bool TimeSlow = false;
	public bool TimeFast = false;
	
	public bool InstantEnd = false;
	
	public bool TripleShoot = false;
	
	public bool FastShoot = false;
	
	bool hit = false;
	
	Vector3 s;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	void OnCollisionEnter( Collision collision )
	{
		if ( !hit )
		{
			// ball is hitting us
			if ( collision.gameObject.tag == "ball" )
			{
				// Latched before any effect runs, so only the first ball contact counts, and it is
				// never reset; ExtraBall then works in any mode where SwipeControl exists.
				hit = true;
	
				// Add an extra ball (1 more ball attempt)
				if ( ExtraBall )
				if ( SwipeControl.instance )
					SwipeControl.instance.BonusBall();

				// TrafiAPuszke game logic
				if ( GameStatusTA.instance )
				{	
					// Special effects
					if ( Matrix )
						GameStatusTA.instance.RunBulletTime();
		
					// Points logic
					if ( Plus5 )
						GameStatusTA.instance.Plus5();
		
					// Plus5 and Minus5 are independent checks, so a bonus with both set calls
					// both.
					if ( Minus5 )
						GameStatusTA.instance.Minus5();
		
					// Bonus logic
					if ( Bonus2x )
						GameStatusTA.instance.Bonus( 2 );
	
					// If both Bonus2x and Bonus4x are set, Bonus is called twice, first with 2 and
					// then with 4.
					if ( Bonus4x )
						GameStatusTA.instance.Bonus( 4 );
		
					// Belt logic
					if ( TimeSlow )
						GameStatusTA.instance.TimeSlow();
		
					if ( TimeFast )
						GameStatusTA.instance.TimeFast();
		
					// Select the winner
					if ( InstantEnd )
						GameStatusTA.instance.InstantEnd();
				}

				// NinjaKnock game logic
				if ( GameStatusNinja.instance )
				{	
					// Special effects
					if ( Matrix )
						GameStatusNinja.instance.RunBulletTime();
		
					// Points logic
					if ( Plus5 )
						GameStatusNinja.instance.Plus5();
		
					if ( Minus5 )
						GameStatusNinja.instance.Minus5();
		
					// Balls logic
					if ( TripleShoot )
						GameStatusNinja.instance.TripleShoot();
		
					if ( FastShoot )
						GameStatusNinja.instance.FastShoot();
		
					// Select the winner
					if ( InstantEnd )
						GameStatusNinja.instance.InstantEnd();
				}
				
				// Practice game logic
				if ( GameStatusPractice.instance )
				{
					GameStatusPractice.instance.BonusPlus10();	
				}
			}
		}
	}
}
