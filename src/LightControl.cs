/*
 * Plays lighting clips registered as "1", "2" and "3": the intro plays only when the FirstRound
 * preference is 1, and that preference is then cleared; otherwise the game clip plays. Update
 * crossfades from the intro to the game clip at the intro's halfway point. RunEndAnim starts the
 * end clip, and Update stops all three clips once it is almost finished.
 */
using UnityEngine;

public class LightControl : MonoBehaviour
{	
	public AnimationClip StartAnim;
	public AnimationClip GameAnim;
	public AnimationClip EndAnim;
	
	bool start = false;
	bool end = false;
	
	// Use this for initialization
	void Start ()
	{

		animation.AddClip(StartAnim,"1");
		animation.AddClip(GameAnim,"2");
		animation.AddClip(EndAnim,"3");
		animation["2"].normalizedSpeed = 0.03f;
			
		if ( PlayerPrefs.GetInt( "FirstRound", 0 ) == 1 )
		{		
			PlayerPrefs.SetInt( "FirstRound", 0 );
			animation.Play("1");
		}
		else
		{
			animation.Play("2");
		}
		start = true;
	}
	
	void Update ()
	{
		if( start && animation["1"].normalizedTime >= 0.5f )
		{
			start = false; 
			animation.CrossFade( "2", 2.0f );
		}
		
		if( end && animation["3"].normalizedTime >= 0.99f )
		{
			animation.Stop( "1" );
			animation.Stop( "2" );
			animation.Stop( "3" );
		}
	
	}
	

	
	public void RunEndAnim()
	{
		// Rewinding first makes the end clip start from its beginning on every call.
		animation.Rewind( "3" );
		animation.CrossFade( "3", 0.5f );
		end = true;
	}
}
