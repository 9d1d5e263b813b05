/*
 * Runs the game-over screen: Awake decides whether the challenge button shows, and each tap
 * raycasts against a falling prop and the Exit, Restart and Challenge buttons. Exit and Restart
 * act on whichever game-mode singleton exists, raise a static event and disable this component.
 * Challenge throws its button away, and 1.5 seconds later either sends a Game Center challenge
 * directly on OS 7 or later, or shows a confirmation alert. The reply to that alert reaches
 * sendButtonClicked through the subscription kept in OnEnable and OnDisable.
 */
using System;
using UnityEngine;

public class GameOver : MonoBehaviour 
{
	///////////////////////////////////////////////////////////////////////////
	// events
	///////////////////////////////////////////////////////////////////////////
	public static event Action EventBtnExitPressed = null;
	public static event Action EventBtnContinuePressed = null;
	public static event Action EventBtnChallengePressed = null;
	
	public GameObject	SpadajacyItem = null;
	public Rigidbody	_SpadajacyItemRigidbody = null;

	public GameObject Exit;
	
	public GameObject Restart;
	
	public GameObject ChallengeFriends;
	private bool challengePressed = false;
	
	// Use this for initialization
	void Awake() 
	{
		// The rigidbody is taken from SpadajacyItem only when it was not assigned in the
		// inspector.
		if ( _SpadajacyItemRigidbody == null && SpadajacyItem != null )
		{
			_SpadajacyItemRigidbody= SpadajacyItem.rigidbody;
		}
		
		// The button's parent is hidden when challenges are disallowed, Game Center is not ready
		// or there is no network.
		if ( !TSingleton< TGameCenterWrapper >.singleton.SystemAllowChallenges
		  || !TGameCenterWrapper.IsGameCenterReady()
		  || Application.internetReachability == NetworkReachability.NotReachable )
		{
			ChallengeFriends.transform.parent.gameObject.SetActive( false );
		}
		else
		{
			// ChallangeHiScore is used to ignore the challenge if the score is worse than that
			// Otherwise it shows challenge button all the time
			
			// Get the selected level name
			string levelName = PlayerPrefs.GetString( "SelectedBoard" );
			
			// Get the hi score
    		int hiScore = 0;
			
			// The last present singleton wins, so ninja beats normal, which beats practice, and
			// the level CK2_Minigame overrides all of them with the stored CK3HiScore.
			if ( GameStatusPractice.instance )
				hiScore = GameStatusPractice.instance.HighScore;
			
			if ( GameStatusNormal.instance )
				hiScore = GameStatusNormal.instance.HighScore_Local;
			
			if ( GameStatusNinja.instance )
				hiScore = GameStatusNinja.instance.HighScore;
			
			if ( levelName == "CK2_Minigame" )
	    		hiScore = PlayerPrefs.GetInt( "CK3HiScore", 0 );
	
			// Get the challange hi score
			int challangeHiScore = PlayerPrefs.GetInt( "Challenge_" + levelName, 0 );
			
			// Worse results than the challange hi score
			if ( challangeHiScore >= hiScore ) 
				ChallengeFriends.transform.parent.gameObject.SetActive( false );
		}
		
		Invoke( "Poke", 1f );
	}
	
	void OnEnable()
	{
		// Evade duplication events
		EtceteraManager.alertButtonClickedEvent -= sendButtonClicked;
		EtceteraManager.alertButtonClickedEvent += sendButtonClicked;
	}
	
	void OnDisable()
	{
		// Evade duplication events
		EtceteraManager.alertButtonClickedEvent -= sendButtonClicked;	
	}
	
	void Poke()
	{
	}
	
	// Update is called once per frame
	void Update() 
	{
		if ( Input.GetMouseButtonDown( 0 ) )
		{
			RaycastHit hit;
			hit = new RaycastHit();
			// Pushes the prop with a velocity change of 1 unit forward at the tapped point,
			// whatever its mass.
			if ( _SpadajacyItemRigidbody != null && SpadajacyItem.collider.Raycast( Camera.main.ScreenPointToRay( Input.mousePosition ), out hit, 100 ) )
			{
				_SpadajacyItemRigidbody.rigidbody.AddForceAtPosition( Vector3.forward * 1.0f, hit.point, ForceMode.VelocityChange );
			}
			
			// Exit calls Restart with argument 1 on every mode singleton present, then raises
			// EventBtnExitPressed and disables the component so later taps are ignored.
			if ( Exit.collider.Raycast( Camera.main.ScreenPointToRay( Input.mousePosition ), out hit, 100 ) )
			{
				if ( GameStatusNormal.instance )
					GameStatusNormal.instance.Restart( 1 );		
				
				if ( GameStatusTA.instance )
					GameStatusTA.instance.Restart( 1 );		
				
				if ( GameStatusPractice.instance )
					GameStatusPractice.instance.Restart( 1 );
				
				if ( GameStatusNinja.instance )
					GameStatusNinja.instance.Restart( 1 );
				
				if ( EventBtnExitPressed != null )
					EventBtnExitPressed();
				
				if ( audio )
					audio.Play();
				
				enabled = false;
			}
			// Restart instead reloads the level through the present mode singletons and raises
			// EventBtnContinuePressed.
			if ( Restart.collider.Raycast( Camera.main.ScreenPointToRay( Input.mousePosition ), out hit, 100 ) )
			{
				if ( GameStatusNormal.instance )	
					GameStatusNormal.instance.ReloadLevel();
				
				if ( GameStatusTA.instance )	
					GameStatusTA.instance.ReloadLevel();
				
				if ( GameStatusPractice.instance )	
					GameStatusPractice.instance.ReloadLevel();
				
				if ( GameStatusNinja.instance )	
					GameStatusNinja.instance.ReloadLevel();
	
				if ( EventBtnContinuePressed != null )
					EventBtnContinuePressed();
				
				if ( audio )
					audio.Play();
				
				enabled = false;
			}
			// The latch and the activeInHierarchy check keep a hidden or already pressed button
			// from firing; this ray reaches 1000 units.
			if ( !challengePressed &&
				 ChallengeFriends.activeInHierarchy &&
				 ChallengeFriends.collider.Raycast( Camera.main.ScreenPointToRay( Input.mousePosition ), out hit, 1000 ) )
			{
				challengePressed = true;
				FlurryWrapper.logEvent( "Button pressed: Challenge Friends", false );
				// The direction (0.14, 0.25, 1), normalized and scaled to length 10, gives the
				// impulse that sends the button's parent away before the delayed dialog.
				Vector3 tForce = new Vector3( 0.14f, 0.25f, 1.0f );
				tForce = tForce.normalized;
				tForce *= 10;
				
				ChallengeFriends.transform.parent.rigidbody.AddForce( tForce, ForceMode.Impulse );
				ChallengeFriends.transform.parent.rigidbody.AddTorque( UnityEngine.Random.onUnitSphere * 0.1f, ForceMode.Impulse );
				
				Invoke( "ChallengeYourFriends", 1.5f );
				if ( EventBtnChallengePressed != null )
        		{
					EventBtnChallengePressed();
        		}
			}
		}	
	}
	
	/// <summary>
	/// Raises the exit event and disables the component without restarting any mode.
	/// </summary>
	private void EvDialogGameOverESCPressed()
	{
		if ( EventBtnExitPressed != null )
			EventBtnExitPressed();
		
		enabled = false;
	}
	
	void ChallengeYourFriends()
	{		
		if ( TGameCenterWrapper.IsGameCenterReady() )
		{
			if ( TGameCenterWrapper.IsMinOSVersion( 7.0f ) )
			{
				// Get the selected level name
				string levelName = PlayerPrefs.GetString( "SelectedBoard" );
			
				// Get the hi score
				int hiScore = 0;
				
				// Here normal, practice and then ninja are checked, so ninja wins, then practice
				// over normal; CK2_Minigame again reads CK3HiScore.
				if ( GameStatusNormal.instance )
					hiScore = GameStatusNormal.instance.HighScore_Local;
				
				if ( GameStatusPractice.instance )
					hiScore = GameStatusPractice.instance.HighScore;
				
				if ( GameStatusNinja.instance )
					hiScore = GameStatusNinja.instance.HighScore;
				
				if ( levelName == "CK2_Minigame" )
		    		hiScore = PlayerPrefs.GetInt( "CK3HiScore", 0 );
				
				TSingleton< TGameCenterWrapper >.singleton.ChallengeFriends(hiScore, 0, levelName, string.Empty);
			}
			else
			{
				// Before OS 7 the player must confirm first; the choice arrives in
				// sendButtonClicked.
				string[] oButtons = new string[ 2 ];
				oButtons[ 0 ] = LocalizationManager.singleton.GetText( "ID_SYS_008" );	// "YES";
				oButtons[ 1 ] = LocalizationManager.singleton.GetText( "ID_SYS_005" );	// "CANCEL";
				
				string sMessage = LocalizationManager.singleton.GetText( "ID_SYS_001" );// "Are you sure you want to continue?";
				
				EtceteraBinding.showAlertWithTitleMessageAndButtons( "CHALLENGE", sMessage, oButtons );
			}
		}
	}
	
	/// <summary>
	/// Allows only one challenge per instance, however often the alert is answered.
	/// </summary>
	private bool challengeSent = false;
	private void sendButtonClicked( string text )
	{
		Debug.Log ("sendButtonClicked -> 1 -> " + challengeSent);
		// The reply is matched by its localized label, so it must equal the ID_SYS_008 text used
		// for the first alert button.
		if ( !challengeSent && text == LocalizationManager.singleton.GetText( "ID_SYS_008" ) )
		{
			Debug.Log ("sendButtonClicked -> 2");
			
			challengeSent = true;
			
			// Get the selected level name
			string levelName = PlayerPrefs.GetString( "SelectedBoard" );
			
			FlurryAnalytics.logEvent( "Challenged Friends: " + levelName );
			
			// Get the hi score
			int hiScore = 0;
			
			if ( GameStatusNormal.instance )
				hiScore = GameStatusNormal.instance.HighScore_Local;
			
			if ( GameStatusPractice.instance )
				hiScore = GameStatusPractice.instance.HighScore;
			
			if ( GameStatusNinja.instance )
				hiScore = GameStatusNinja.instance.HighScore;
			
			if ( levelName == "CK2_Minigame" )
	    		hiScore = PlayerPrefs.GetInt( "CK3HiScore", 0 );
			
			string[] oButtons = new string[ 1 ];
			oButtons[ 0 ] = LocalizationManager.singleton.GetText( "ID_SYS_009" );	// "OK";
			
			string sMessage = LocalizationManager.singleton.GetText( "ID_SYS_002" );// "Your challenge has been sent";
			
			string sTitle = LocalizationManager.singleton.GetText( "ID_SYS_010" );	// "CHALLANGE";
			
			EtceteraBinding.showAlertWithTitleMessageAndButtons( sTitle, sMessage, oButtons );
			
			TSingleton< TGameCenterWrapper >.singleton.ChallengeFriends(hiScore, 0, levelName, string.Empty);
		}
	}
}
