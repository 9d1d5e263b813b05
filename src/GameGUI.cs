/*
 * Drives the in-game overlay: the restart, exit and sound buttons, a yes/no confirmation dialog,
 * and a pause dialog opened when the app is paused. Clicks are found by raycasting each button's
 * collider from the GUI camera, and Escape stands in for exit, no and unpause. Opening a dialog
 * saves Time.timeScale, freezes time and sets CommonStatus.instance.block; closing restores the
 * saved scale and clears the flag. Dialogs open and close by stepping the AreYouSurePop animation
 * by hand in Update.
 */
using UnityEngine;

public class GameGUI : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the most recently awakened component.
	/// </summary>
	public static GameGUI instance 			= null;

	public Camera GUICamera;

	public GameObject RestartButton;
	public GameObject ExitButton;
	public GameObject YesNoDialog;
	public GameObject YesButton;
	public GameObject NoButton;

	public GameObject Mute;
	public GameObject UnMute;

	public GameObject PauseDialog;
	public GameObject UnPause;

	// private variables
	private int yes_no_option				= 0;
	/// <summary>
	/// True while either dialog is open, including the pause dialog; clicks then test only the
	/// dialog buttons.
	/// </summary>
	private bool yesno_mode					= false;
	/// <summary>
	/// Set only by OnApplicationPause; makes Escape close the pause dialog instead of the yes/no
	/// dialog.
	/// </summary>
	private bool pause_mode					= false;
		
	/// <summary>
	/// Time scale saved when a dialog opens; a saved 0 becomes 2 on close so that time does not
	/// stay frozen.
	/// </summary>
	private float time_scale;

	/// <summary>
	/// Animation position from 0 to 1 plus a per-frame step. A step of 0.03 opens the dialog in
	/// about 34 frames whatever the time scale, since Update still runs while Time.timeScale is 0.
	/// </summary>
	private float are_you_sure_timer		= 0f;
	private float are_you_sure_dir			= 0f;

	private float pause_timer				= 0f;
	private float pause_dir					= 0f;

	void Awake()
	{
		instance = this;
	}
	
	void OnEnable()
	{
        CommonStatus.EventHideGUI += HideGUI;
	}
	
	void OnDisable()
	{
        CommonStatus.EventHideGUI -= HideGUI;
	}

	// Use this for initialization
	void Start () 
	{
		// Speed 0 stops the clip from advancing on its own so Update can set normalizedTime
		// directly; playing it and then deactivating leaves the dialog hidden but ready.
		YesNoDialog.animation["AreYouSurePop"].speed = 0f;
		YesNoDialog.animation.Play();
		YesNoDialog.SetActiveRecursively(false);

		PauseDialog.animation["AreYouSurePop"].speed = 0f;
		PauseDialog.animation.Play();
		PauseDialog.SetActiveRecursively(false);
		
		// On the first run ever the buttons appear after 5 seconds; on later runs they show at
		// once.
		if(PlayerPrefs.GetInt("FirstTimeGUI", 0) == 0)
		{
			PlayerPrefs.SetInt("FirstTimeGUI", 1);
			Invoke("ShowButtons", 5.0f);
		}
		else
		{
			Invoke("ShowButtons", 0f);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Opening steps up to 1 and stops there; closing steps down and deactivates the dialog
		// when it reaches 0.
		if(are_you_sure_dir != 0f)
		{
			if(are_you_sure_dir > 0f)
			{
				YesNoDialog.animation["AreYouSurePop"].normalizedTime = are_you_sure_timer;
				are_you_sure_timer += are_you_sure_dir;
				are_you_sure_timer = Mathf.Clamp01(are_you_sure_timer);

				if(are_you_sure_timer >= 1f)
				{
					are_you_sure_dir = 0f;
				}
			}
			else
			{
				YesNoDialog.animation["AreYouSurePop"].normalizedTime = are_you_sure_timer;
				are_you_sure_timer += are_you_sure_dir;
				are_you_sure_timer = Mathf.Clamp01(are_you_sure_timer);

				if(are_you_sure_timer <= 0f)
				{
					are_you_sure_dir = 0f;
					YesNoDialog.SetActiveRecursively(false);
				}
			}
		}

		if(pause_dir != 0f)
		{
			if(pause_dir > 0f)
			{
				PauseDialog.animation["AreYouSurePop"].normalizedTime = pause_timer;
				pause_timer += pause_dir;
				pause_timer = Mathf.Clamp01(pause_timer);
				
				if(pause_timer >= 1f)
				{
					pause_dir = 0f;
				}
			}
			else
			{
				PauseDialog.animation["AreYouSurePop"].normalizedTime = pause_timer;
				pause_timer += pause_dir;
				pause_timer = Mathf.Clamp01(pause_timer);
				
				if(pause_timer <= 0f)
				{
					pause_dir = 0f;
					PauseDialog.SetActiveRecursively(false);
				}
			}
		}
				
		// With no dialog open, Escape opens the exit confirmation; with the yes/no dialog open it
		// acts as No; with the pause dialog open it acts as Unpause.
		if (Input.GetKeyUp (KeyCode.Escape))
		{
			if(!pause_mode)
			{
				if(!yesno_mode)
				{
					yesno_mode = true;		
				
					YesNoDialog.SetActiveRecursively(true);
					are_you_sure_dir = 0.03f;
					
					time_scale = Time.timeScale;
					CommonStatus.instance.block = true;
					
					Time.timeScale = 0f;
					yes_no_option = 2;
					
					ExitButton.SendMessage("Push", SendMessageOptions.DontRequireReceiver);
					audio.Play();
					
					HideGUI();
				}
				else
				{
					audio.Play();
					
					are_you_sure_dir = -0.03f;
					
					if(time_scale == 0f)
						time_scale = 2f;
					Time.timeScale = time_scale;
					
					yesno_mode = false;
					CommonStatus.instance.block = false;
					
					ShowButtons();
					
					yes_no_option = 0;
				}
			}
			else
			{
				audio.Play();
				
				pause_dir = -0.03f;
				
				if(time_scale == 0f)
					time_scale = 2f;
				Time.timeScale = time_scale;
				
				yesno_mode = false;
				CommonStatus.instance.block = false;
				
				ShowButtons();
				
				pause_mode = false;
			}
		}
	
		// All three dialog buttons are tested on each click, whichever dialog is showing.
		if(Input.GetMouseButtonDown(0))
		{
			RaycastHit hit 						= new RaycastHit();

			if(!yesno_mode)
			{
				// Restart
				if(RestartButton.collider.Raycast(GUICamera.ScreenPointToRay(Input.mousePosition), out hit, 100.0f))
				{
					yesno_mode = true;
					
					YesNoDialog.SetActiveRecursively(true);
					are_you_sure_dir = 0.03f;	
					
					time_scale = Time.timeScale;
					Time.timeScale = 0f;
					CommonStatus.instance.block = true;
					
					yes_no_option = 1;
					
					RestartButton.SendMessage("Push", SendMessageOptions.DontRequireReceiver);
					audio.Play();
					
					HideGUI();
				}
				
				// Exit
				if(ExitButton.collider.Raycast(GUICamera.ScreenPointToRay(Input.mousePosition), out hit, 100.0f))
				{
					yesno_mode = true;	

					YesNoDialog.SetActiveRecursively(true);
					are_you_sure_dir = 0.03f;
					
					time_scale = Time.timeScale;
					CommonStatus.instance.block = true;
					
					Time.timeScale = 0f;
					yes_no_option = 2;
					
					ExitButton.SendMessage("Push", SendMessageOptions.DontRequireReceiver);
					audio.Play();
					
					HideGUI();
				}
				
				// Sound
				if(Mute.collider.Raycast(GUICamera.ScreenPointToRay(Input.mousePosition), out hit, 100.0f) || UnMute.collider.Raycast(GUICamera.ScreenPointToRay(Input.mousePosition), out hit, 100.0f))
				{
					// Toggles between 0 and 1. Both sound icons hide, and a second later
					// ShowSoundButtons shows the icon for the new state and applies the volume.
					CommonStatus.MuteSound = 1 - CommonStatus.MuteSound;
					
					Mute.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
					UnMute.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
					
					Invoke("ShowSoundButtons", 1.0f);
					audio.Play();
				}
			}
			else
			{
				// Yes
				if(YesButton.collider.Raycast(GUICamera.ScreenPointToRay(Input.mousePosition), out hit, 100.0f))
				{
					// Yes restores time and runs the action 0.5 seconds later, after the close
					// animation; yesno_mode stays true, so clicks keep reaching only the dialog
					// buttons.
					audio.Play();
					if(time_scale == 0f)
						time_scale = 2f;
					Time.timeScale = time_scale;
					
					are_you_sure_dir = -0.03f;
					Invoke("_YesNoProcessResult", 0.5f);
				}
				
				// No
				if(NoButton.collider.Raycast(GUICamera.ScreenPointToRay(Input.mousePosition), out hit, 100.0f))
				{
					audio.Play();
					
					are_you_sure_dir = -0.03f;
					
					if(time_scale == 0f)
						time_scale = 2f;
					Time.timeScale = time_scale;
					
					yesno_mode = false;
					CommonStatus.instance.block = false;
					
					ShowButtons();
					
					yes_no_option = 0;
				}
				
				
				// Unpause
				if(UnPause.collider.Raycast(GUICamera.ScreenPointToRay(Input.mousePosition), out hit, 100.0f))
				{
					audio.Play();
					
					pause_dir = -0.03f;
					
					if(time_scale == 0f)
						time_scale = 2f;
					Time.timeScale = time_scale;
					
					yesno_mode = false;
					CommonStatus.instance.block = false;
					
					ShowButtons();
					
					pause_mode = false;
				}
			}
		}	
	}
	
	/// <summary>
	/// Opens the pause dialog and freezes time when the app goes to the background. It does nothing
	/// if a dialog is open, input is blocked or the game is over; resuming the app leaves the
	/// dialog up.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			if(!yesno_mode && !CommonStatus.instance.block && !CommonStatus.instance.game_over)
			{
				yesno_mode = true;
				
				pause_dir = 0.03f;	
				PauseDialog.SetActiveRecursively(true);
				
				time_scale = Time.timeScale;
				Time.timeScale = 0f;
				CommonStatus.instance.block = true;
				
				HideGUI();
				
				pause_mode = true;
			}
		}
	}
	
	void ActivatePause()
	{
	}

	/// <summary>
	/// Restart (1) zeroes the BallsNo counts when the normal mode exists and reloads the level;
	/// exit (2) sends Restart with 1. Both reset achievements and restore the saved time scale.
	/// </summary>
	void _YesNoProcessResult()
	{
		if(yes_no_option == 1)
		{
			Time.timeScale = time_scale;
			
			if(GameStatusNormal.instance)
			{
				GameStatusNormal.BallsNo						= 0;
				GameStatusNormal.instance.BallsNo_Local			= 0;
				GameStatusNormal.instance.ReloadLevel();
			}
			Achievements.instance.ResetAchievements();
			CommonStatus.GameStatus.SendMessage("ReloadLevel");
		}
		
		if(yes_no_option == 2)
		{
			Time.timeScale = time_scale;
			Achievements.instance.ResetAchievements();
			CommonStatus.GameStatus.SendMessage("Restart", 1);
		}
	}
	
	void ShowButtons()
	{
		RestartButton.SendMessage("Show", SendMessageOptions.DontRequireReceiver);
		ExitButton.SendMessage("Show", SendMessageOptions.DontRequireReceiver);
		
		ShowSoundButtons();
	}
	
	void ShowSoundButtons()
	{
		if(CommonStatus.MuteSound == 1)
		{
			AudioListener.volume = 0;
			UnMute.SendMessage("Show", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			AudioListener.volume = 1;
			Mute.SendMessage("Show", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Keeps visible only the button whose action the dialog is confirming, and hides whichever
	/// sound icon is currently shown.
	/// </summary>
	void HideGUI()
	{
		if(yes_no_option != 1)
			RestartButton.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
		if(yes_no_option != 2)
			ExitButton.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
		
		if(CommonStatus.MuteSound == 1)
			UnMute.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
		else
			Mute.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
	}
}
