/*
 * Holds scene-wide state reached through the static instance: blocking and game-over flags, the
 * curves ButtonPop animates with, and an event for hiding the GUI. The mute setting and a win
 * counter are kept in PlayerPrefs. onNewHighscore counts wins and shows a review prompt on the
 * tenth; an OK answer stops any further prompts.
 */
using UnityEngine;
using System;

public class CommonStatus : MonoBehaviour 
{
	public static CommonStatus instance;	
	public static MonoBehaviour GameStatus;	
	
	[HideInInspector]
	public bool block = false;
	
	[HideInInspector]
	public bool game_over = false;
    [HideInInspector]
    public bool MacVersion = false;
		
	public AnimationCurve PopAnim;
	public AnimationCurve PushAnim;
	
	public static System.Action EventHideGUI;
	
	void Awake () 
	{
		instance = this;
	}

    public static int MuteSound
    {
        get { return PlayerPrefs.GetInt("MuteSound", 0); }
        set { PlayerPrefs.SetInt("MuteSound", value); }
    }

    public static int GamesWonNo
    {
        get { return PlayerPrefs.GetInt("GamesWonNo", 0); }
        set { PlayerPrefs.SetInt("GamesWonNo", value); }
    }

	public void KillSounds()
	{
		UnityEngine.Object[] oAudioSources = GameObject.FindObjectsOfType(typeof(AudioSource));
		
		// Stops each AudioSource that exists in the scene at the moment of the call.
		for(int i = 0 ; i != oAudioSources.Length ; i++)
		{			
			((AudioSource)oAudioSources[i]).Stop();
		}
	}
	
	public int test;
	public void HideGUI()
	{
		if (EventHideGUI != null)
			EventHideGUI();
	}

    private void alertButtonClickedEvent( string text )
    {
        // Unsubscribes first, so the handler runs once per prompt whichever button was pressed.
        EtceteraManager.alertButtonClickedEvent -= alertButtonClickedEvent;

        if (text == "OK!")
        {
            PlayerPrefs.SetInt("ReviewSent", 1);
        }
    }

    public void onNewHighscore()
    {
        // Once a review has been accepted, wins are no longer counted.
        if (PlayerPrefs.GetInt("ReviewSent", 0) == 1)
        {
            return;
        }

        GamesWonNo++;

        if (GamesWonNo > 9)
        {
            string title = LocalizationManager.singleton.GetText("ID_SYS_006");
            string message = LocalizationManager.singleton.GetText("ID_SYS_007");
            EtceteraManager.alertButtonClickedEvent += alertButtonClickedEvent;
            EtceteraBinding.askForReview( title, message, "YOUR_APP_STORE_ID" );
			// Resets the counter, so the next prompt needs another ten wins.
			GamesWonNo = 0;
        }       
    }
}
