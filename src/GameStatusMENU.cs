/*
 * Drives the main menu scene. Each frame it shows or hides the online buttons according to
 * reachability and TGameCenterWrapper state, raycasts taps against button colliders, and steps two
 * alpha fades, one on the full-screen Fader and one on the Title texture. Most actions start
 * through Invoke after a delay, so the button's Push animation and sound play first. MenuButton
 * objects call onButton, which records a board and a BoxHit bit and then either opens a page or
 * fades out and loads a scene by build index. News mode scrubs the MenuNews camera animation and
 * sets CommonStatus.block while it is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TemplateValsanix;

public class GameStatusMENU : MonoBehaviour 
{
	public static GameStatusMENU instance;
	
	/// <summary>
	/// Fader alpha and its per-frame step. A step of 0 means idle. A negative step fades the white
	/// cover out to reveal the scene. A positive step fades to white and then loads reload_target.
	/// </summary>
	private float fade_dir = 0;
	private float fade = 0;
	
	/// <summary>
	/// Same scheme for the Title texture. Start only ever gives it negative steps, so the title can
	/// only fade out.
	/// </summary>
	private float title_fade_dir = 0;
	private float title_fade = 0;
	
	public GameObject Fader;
	/// <summary>
	/// Build index that Update loads once an outgoing fade passes 1. onButton sets it before
	/// ReloadLevel runs.
	/// </summary>
	private int reload_target;
	

	// Buttons
	public GameObject ButtonHighscores;
	public GameObject ButtonAchievements;
	public GameObject ButtonGooglePlus;
	public GameObject ButtonHelp;
	public GameObject ButtonNews;
	public GameObject ButtonExitNews;
	public GameObject ButtonExit;
	
	public GameObject IconNewsNew;

	
	public GUITexture Title;
	
	public GameObject NewsCameraHandler;
	
	/// <summary>
	/// Latches on the first onButton call, so a second button falling off the table does nothing.
	/// The link branches, UnpressButton and the AdsRandom branch clear it. Mode buttons leave it
	/// set because the scene changes.
	/// </summary>
	private bool button_pressed = false;
	private int new_news = -1;
	private bool new_news_flag = false;
	


	private bool news_mode = false;
	/// <summary>
	/// Position from 0 to 1 in the MenuNews clip. It moves one unit per second of scaled time,
	/// toward 1 in news mode and toward 0 otherwise.
	/// </summary>
	private float news_anim_time = 0;
	
	/// <summary>
	/// Delay in seconds between a tap and its action, shared by every tappable button.
	/// </summary>
	public float OpoznieniePrzyciskow;
	
	/// <summary>
	/// Request to open news on the next Update. Update consumes it once, schedules _ShowNews and
	/// clears ShowNewsOnStart.
	/// </summary>
	private bool m_bShowNews;
	
	/// <summary>
	/// Setting the flag also requests news when ShowNewsOnStart is 1. If news is already open, the
	/// setter only clears that pref.
	/// </summary>
	public bool FlagNewNews
	{
		get { return new_news_flag; }
		set	
			{ 
				new_news_flag = value; 

				if (PlayerPrefs.GetInt("ShowNewsOnStart", 0) == 1)
				{
					if(!news_mode)
					{ 	
						m_bShowNews = true;
					}
					else
					{
						PlayerPrefs.SetInt("ShowNewsOnStart",0);
					}
				}
			}
	}
	

	void Awake()
	{
		instance = this;
		
		// Time runs at double speed in the menu. The fades step per frame and are not affected,
		// but Invoke delays and the news scrub run twice as fast.
		Time.timeScale = 2f;
		
		if(TitleTexture.instance != null)
		{
			// When a TitleTexture singleton exists, its GUITexture replaces the inspector value.
			Title = TitleTexture.instance.guiTexture;
		}
		// The events are static, which is why OnDestroy unsubscribes both handlers: otherwise the
		// events would keep a reference to this destroyed menu.
		EtceteraWrapper.EventRemoteNotifcationReceived += EvRemoteNotificationReceived;
		EtceteraWrapper.EventRemoteNotifcationReceivedAtLaunch += EvRemoteNotificationReceived;
		
		//google plus nie istnieje
		ButtonGooglePlus.SetActive(false);
	}
	
	
	void Start () 
	{
		fade = 0;
		fade_dir = 0;
		
		// taki wyblyskujacy tytul
		if (Title != null)
		{
			// Loader sets TitleScreen to 1. In that case the title shows and fades out at 0.02 per
			// frame, and the white Fader is skipped. Otherwise the scene fades in from white at
			// 0.04 per frame and the title stays hidden.
			if (PlayerPrefs.GetInt("TitleScreen") == 1)
			{
				title_fade = 1.0f;
		    	title_fade_dir = -0.02f;
				Title.gameObject.SetActiveRecursively(true);
		
				Fader.SetActive(false);
			}
			else
			{
				title_fade = 0;
		    	title_fade_dir = -0.04f;	
		    	Title.gameObject.SetActiveRecursively(false);
			
				fade = 1.0f;
				fade_dir = -0.04f;				
			}
		}
		// Cleared here so the title only appears on the menu entry right after Loader set the
		// flag.
		PlayerPrefs.SetInt("TitleScreen", 0);
		
		
		// New icones
		IconNewsNew.SetActiveRecursively(false);
		
		// Paid version
		SecurePrefs.SetInt("PaidVersion", 1);
		
		
		// first time
		PlayerPrefs.SetInt("FirstTimeGUI", 0);
		
		// highoscores
		PlayerPrefs.SetInt("HighoscoresUpdated", 0 );
		
		// no balls left
		GameStatusNormal.BallsNo = 0;
	}
	
	
	void OnDestroy()
	{
		// Frees the splash texture held by TitleTexture. The GUITexture's reference is cleared
		// first, so nothing still points at the asset when it is unloaded.
		if(TitleTexture.instance && TitleTexture.instance.splashTexture)
		{
			TitleTexture.instance.guiTexture.texture = null;
			Resources.UnloadAsset(TitleTexture.instance.splashTexture);
			TitleTexture.instance.splashTexture = null;
		}
		
		EtceteraWrapper.EventRemoteNotifcationReceived -= EvRemoteNotificationReceived;
		EtceteraWrapper.EventRemoteNotifcationReceivedAtLaunch -= EvRemoteNotificationReceived;
	}
	
	
	
	void Update()
	{
		// When offline, Highscores and Achievements are hidden and Help and News stay as they
		// were. When online, Help and News are shown, and the score buttons are shown only while
		// TGameCenterWrapper reports ready.
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			ButtonHighscores.SetActive(false);
			ButtonAchievements.SetActive(false);
		}
		else
		{
			ButtonHelp.SetActive(true);
			ButtonNews.SetActive(true);
			
			if(TGameCenterWrapper.IsGameCenterReady())
			{
				ButtonHighscores.SetActive(true);
				ButtonAchievements.SetActive(true);
			}
			else
			{
				ButtonHighscores.SetActive(false);
				ButtonAchievements.SetActive(false);
			}
		}
		
		if(news_mode)
		{
			// This scrubs the clip rather than playing it: _ShowNews sets the clip speed to 0, so
			// normalizedTime here is the only thing that moves the camera. At timeScale 2, a full
			// open or close takes half a real second.
			news_anim_time += 1.0f * Time.deltaTime;
			news_anim_time = Mathf.Clamp01(news_anim_time);
			NewsCameraHandler.animation["MenuNews"].normalizedTime = news_anim_time;
		}
		else
		{
			news_anim_time -= 1.0f * Time.deltaTime;
			news_anim_time = Mathf.Clamp01(news_anim_time);
			NewsCameraHandler.animation["MenuNews"].normalizedTime = news_anim_time;
		}
		
		if(Input.GetMouseButtonDown(0))
		{	
			RaycastHit hit = new RaycastHit();
			// ExitNews is checked in its own block, separate from the button chains below, so it
			// is tested on every tap whatever else is hit.
			if (ButtonExitNews && ButtonExitNews.collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100.0f))
			{
				ButtonExitNews.BroadcastMessage("Push", SendMessageOptions.DontRequireReceiver);
				audio.Play();
				Invoke("_ExitNews", OpoznieniePrzyciskow);
			}
		}
		
		IconNewsNew.SetActive(new_news_flag);
		
		if(fade_dir != 0)
		{
			// For example, a fade-in from 1 at -0.04 drops below 0 after about 26 frames and the
			// Fader is hidden. A fade-out from 0 at 0.07 reaches 1.05 on frame 15 and the level
			// loads.
			fade += fade_dir;
			if(fade < 0)
			{
				fade_dir = 0;
				Fader.SetActiveRecursively(false);
			}
			if(fade > 1)
			{
				// Only an outgoing fade loads the level. Zeroing fade_dir stops further steps, so
				// the load is requested once.
				if(fade_dir > 0)
				{
					fade_dir = 0;
					Application.LoadLevel( reload_target );
				}
			}
			Color col = Color.white;
			col.a = Mathf.Clamp01(fade);
			Fader.renderer.material.SetColor("_Color", col);
		}
		
		if(title_fade_dir != 0)
		{
			title_fade += title_fade_dir;
			if(title_fade < 0)
			{
				title_fade_dir = 0;
				Title.gameObject.SetActiveRecursively(false);
			}
			// Only the alpha changes; the RGB stays at mid-grey 0.5.
			Color col = new Color(0.5f, 0.5f, 0.5f, Mathf.Clamp01(title_fade));
			Title.color = col;
		}
		
		if (m_bShowNews)
		{
			Invoke("_ShowNews", OpoznieniePrzyciskow);
			m_bShowNews = false;
			PlayerPrefs.SetInt("ShowNewsOnStart",0);
		}
		
		// Taps are tested in two chains, first Highscores, Achievements and GooglePlus, then Exit,
		// Help and News. Only the first hit in each chain acts. When offline, the online buttons
		// show a localized alert instead of acting.
		if (Input.GetMouseButtonDown(0))
		{
			RaycastHit hit = new RaycastHit();						
			 
		    if (ButtonHighscores != null && ButtonHighscores.collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100.0f))
		    { 
				if (Application.internetReachability != NetworkReachability.NotReachable)
				{
					ButtonHighscores.BroadcastMessage("Push", SendMessageOptions.DontRequireReceiver);
					audio.Play();
					
					Invoke("_ShowLeaderBoards", OpoznieniePrzyciskow);
				}
				else
				{
					EtceteraWrapper.showAlertWithTitleMessageAndButtons(string.Empty, LocalizationManager.singleton.GetText("ID_SYS_011"), new string[]{LocalizationManager.singleton.GetText("ID_SYS_009")});
				}
			}
			else if (ButtonAchievements != null && ButtonAchievements.collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100.0f))
		    { 
				if (Application.internetReachability != NetworkReachability.NotReachable)
				{
					ButtonAchievements.BroadcastMessage("Push", SendMessageOptions.DontRequireReceiver);
					audio.Play();
					
					Invoke("_ShowAchievements", OpoznieniePrzyciskow);
				}	
				else
				{
					EtceteraWrapper.showAlertWithTitleMessageAndButtons(string.Empty, LocalizationManager.singleton.GetText("ID_SYS_011"), new string[]{LocalizationManager.singleton.GetText("ID_SYS_009")});
				}
			}
			else if (ButtonGooglePlus != null && ButtonGooglePlus.collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100.0f))
		    { 
				ButtonGooglePlus.BroadcastMessage("Push", SendMessageOptions.DontRequireReceiver);
				audio.Play();
				
				Invoke("ToggleGooglePlus", OpoznieniePrzyciskow);
			}
			
			if (ButtonExit != null && ButtonExit.collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100.0f))
		    { 
			}
			else if (ButtonHelp != null && ButtonHelp.collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100.0f))
		    { 
				if (Application.internetReachability != NetworkReachability.NotReachable)
				{
					ButtonHelp.BroadcastMessage("Push", SendMessageOptions.DontRequireReceiver);
					audio.Play();
					
					Invoke("_ShowHelp", OpoznieniePrzyciskow);
				}
				else
				{
					EtceteraWrapper.showAlertWithTitleMessageAndButtons(string.Empty, LocalizationManager.singleton.GetText("ID_SYS_011"), new string[]{LocalizationManager.singleton.GetText("ID_SYS_009")});
				}
			}
			else if (ButtonNews != null && ButtonNews.collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100.0f))
		    { 
				// The achievement is awarded on every News tap, before and regardless of the
				// reachability check.
				TSingleton<TGameCenterWrapper>.singleton.AwardAchievement("CK2_S02");
				if (Application.internetReachability != NetworkReachability.NotReachable)
				{
					FlurryWrapper.logEvent("Button pressed: News", false);
					ButtonNews.BroadcastMessage("Push", SendMessageOptions.DontRequireReceiver);
					audio.Play();
					
					Invoke("_ShowNews", OpoznieniePrzyciskow);
				}
				else
				{
					EtceteraWrapper.showAlertWithTitleMessageAndButtons(string.Empty, LocalizationManager.singleton.GetText("ID_SYS_011"), new string[]{LocalizationManager.singleton.GetText("ID_SYS_009")});
				}
			}
		}
	}	
	
	void _ShowLeaderBoards()
	{
		TSingleton<TGameCenterWrapper>.singleton.ShowLeaderboard();
	}
	
	void _ShowAchievements()
	{
		TSingleton<TGameCenterWrapper>.singleton.ShowAchievements();
	}

	void _ShowHelp()
	{
		
		EtceteraBinding.showWebPage("http://www.example-studio.example/CanKnockdown2/help.html", false);
	}

	void _ShowNews()
	{
		// news_mode makes Update scrub MenuNews toward its end. block makes SwipeControlMENU
		// ignore input while news is shown.
		news_mode = true;
		CommonStatus.instance.block = true;
				
		// Rewinding and playing at speed 0 keeps the clip sampled at the start, so only Update's
		// normalizedTime moves it.
		NewsCameraHandler.animation.Rewind();
		NewsCameraHandler.animation["MenuNews"].speed = 0.0f;
		NewsCameraHandler.animation.Play();
	}
	
	void _ExitNews()
	{
		news_mode = false;
		new_news_flag = false;
		// Stores IMG_serwer's current version under NewsVersion and clears the new-news icon.
		// block is released so throwing works again.
		PlayerPrefs.SetInt("NewsVersion", IMG_serwer.instance.version);
		
		CommonStatus.instance.block = false;
	}

	
	
	/// <summary>
	/// Called when a MenuButton falls below y -15. Mode buttons store SelectedBoard, request a
	/// friend challenge for that board's saved high score, and start the fade to their scene after
	/// 1.5 s. Link buttons open a page and unlatch after 1 s.
	/// </summary>
	public void onButton(MenuButton.eButtons button)
	{
		if(!button_pressed)
		{
			button_pressed = true;
			
			if(button == MenuButton.eButtons.Normal)
			{
				FlurryWrapper.logEvent("New game: Normal", false);
		
				// Each button ORs its own bit into Achievements.BoxHit. For example, Practice sets
				// 1 << 1 = 2 and AdsSTB sets 1 << 8 = 256.
				Achievements.BoxHit |= (1 << 0);
		
				// save high scores no
				PlayerPrefs.SetString("SelectedBoard", "CK2_ClassicMode");

				// The challenge request is skipped when the TGameCenterWrapper singleton tests
				// false.
				if(TSingleton<TGameCenterWrapper>.singleton)
				{
					TSingleton<TGameCenterWrapper>.singleton.RetrieveFriendToBeatAndChallenge("CK2_ClassicMode", SecurePrefs.GetInt("HighScoreClassic", 0));
				}
				
				reload_target = 3;
				// ReloadLevel only starts the white fade. Update loads reload_target once alpha
				// passes 1.
				Invoke("ReloadLevel", 1.5f);
			}
			else if(button == MenuButton.eButtons.Practice)
			{
				Achievements.BoxHit |= (1 << 1);
		
				FlurryWrapper.logEvent("New game: Practice", false);
				// save high scores no
				PlayerPrefs.SetString("SelectedBoard", "CK2_TargetMode");
		
				if(TSingleton<TGameCenterWrapper>.singleton)
				{
					TSingleton<TGameCenterWrapper>.singleton.RetrieveFriendToBeatAndChallenge("CK2_TargetMode", SecurePrefs.GetInt("HighScorePractice", 0));
				}
		
				reload_target = 2;
				Invoke("ReloadLevel", 1.5f);
			}
			else if(button == MenuButton.eButtons.NinjaMode)
			{
				Achievements.BoxHit |= (1 << 2);
		
				FlurryWrapper.logEvent("New game: NinjaMode", false);
				// save high scores no
				PlayerPrefs.SetString("SelectedBoard", "CK2_TimeAttack");
		
				if(TSingleton<TGameCenterWrapper>.singleton)
				{
					TSingleton<TGameCenterWrapper>.singleton.RetrieveFriendToBeatAndChallenge("CK2_TimeAttack", SecurePrefs.GetInt("HighScoreNinja", 0));
				}
		
				// last save
				reload_target = 4;
				Invoke("ReloadLevel", 1.5f);
			}
			else if(button == MenuButton.eButtons.AdsCK3)
			{
				Achievements.BoxHit |= (1 << 3);
				FlurryWrapper.logEvent("New game: CK3 Minigame", false);
				// save high scores no
				PlayerPrefs.SetString("SelectedBoard", "CK2_Minigame");
		
				if(TSingleton<TGameCenterWrapper>.singleton)
				{
					TSingleton<TGameCenterWrapper>.singleton.RetrieveFriendToBeatAndChallenge("CK2_Minigame", PlayerPrefs.GetInt("CK3HiScore", 0));
				}
		
				// last save
				reload_target = 5;
				Invoke("ReloadLevel", 1.5f);
			}
			
			// The latch must be cleared first, or the recursive onButton call would return at
			// once. Random.Range(0, 4) picks 0 to 3, so one of four link buttons is forwarded, and
			// that button then re-latches and schedules its own unlatch.
			if(button == MenuButton.eButtons.AdsRandom)
			{
				FlurryWrapper.logEvent("Button pressed: AdsRandom", false);
				
				button_pressed = false;
				Achievements.BoxHit |= (1 << 0);
				switch(Random.Range(0, 4))
				{
				case 0:
					onButton(MenuButton.eButtons.AdsiQuarium);
					break;
				case 1:
					onButton(MenuButton.eButtons.AdsSailboat);
					break;
				case 2:
					onButton(MenuButton.eButtons.AdsPottery);
					break;
				case 3:
					onButton(MenuButton.eButtons.AdsJellyDefense);
					break;
				}
			}
			if(button == MenuButton.eButtons.AdsSailboat)
			{
				Achievements.BoxHit |= (1 << 1);
				Application.OpenURL("http://itunes.apple.com/us/app/sailboat-championship-pro-hd/id364580591?mt=8");
				Invoke("UnpressButton", 1.0f);
			}
			if(button == MenuButton.eButtons.AdsJellyDefense)
			{
				print("AdsJellyDefense");
				Achievements.BoxHit |= (1 << 2);
				Application.OpenURL("http://itunes.apple.com/us/app/jelly-defense/id436134867?mt=8");
				Invoke("UnpressButton", 1.0f);
			}
			if(button == MenuButton.eButtons.AdsIDPage)
			{
				Achievements.BoxHit |= (1 << 3);
				EtceteraBinding.showWebPage("http://www.example-studio.example/MoreGames", false);
				Invoke("UnpressButton", 1.0f);
			}
			if(button == MenuButton.eButtons.AdsiQuarium)
			{
				Achievements.BoxHit |= (1 << 4);
				Application.OpenURL("http://itunes.apple.com/us/app/iquarium-hd-free/id486736110?mt=8");
				Invoke("UnpressButton", 1.0f);
			}
			if(button == MenuButton.eButtons.AdsPottery)
			{
				print("AdsPottery");
				Achievements.BoxHit |= (1 << 5);

				Application.OpenURL("http://itunes.apple.com/us/app/lets-create!-pottery-hd-lite/id397756644?mt=8");
				Invoke("UnpressButton", 1.0f);
			}
			if(button == MenuButton.eButtons.AdsSkyForce)
			{
				Achievements.BoxHit |= (1 << 6);
				Application.OpenURL("http://itunes.apple.com/us/app/sky-force/id337056313?mt=8");
				Invoke("UnpressButton", 1.0f);
			}
			if(button == MenuButton.eButtons.AdsSkyForceReloaded)
			{
				print("AdsSkyForceReloaded");
				Achievements.BoxHit |= (1 << 7);
				Application.OpenURL("http://itunes.apple.com/us/app/sky-force-reloaded/id306712037?mt=8");
				Invoke("UnpressButton", 1.0f);
			}
			if(button == MenuButton.eButtons.AdsSTB)
			{
				Achievements.BoxHit |= (1 << 8);
				Application.OpenURL("http://itunes.apple.com/us/app/shoot-the-birds/id497933996?mt=8");
				Invoke("UnpressButton", 1.0f);
			}
		}
	}
	
	/// <summary>
	/// Scheduled 1 s after a link button so the next falling button can act again.
	/// </summary>
	void UnpressButton()
	{
		button_pressed = false;
	}

	
	public void ReloadLevel()
	{
		// Shows the Fader at alpha 0 with a positive step of 0.07 and leaves the rest to the fade
		// block in Update.
		Fader.SetActiveRecursively(true);
		fade = 0;
		fade_dir = 0.07f;
		Color col = Color.white;
		col.a = fade;
		Fader.renderer.material.SetColor("_Color", col);
	}
	
	/// <summary>
	/// Sends Show to each button hierarchy. SendMessageOptions.DontRequireReceiver means objects
	/// without a Show handler are skipped silently.
	/// </summary>
	void ShowButtons()
	{
		ButtonHighscores.BroadcastMessage("Show", SendMessageOptions.DontRequireReceiver);
		ButtonAchievements.BroadcastMessage("Show", SendMessageOptions.DontRequireReceiver);
		ButtonHelp.BroadcastMessage("Show", SendMessageOptions.DontRequireReceiver);
		ButtonNews.BroadcastMessage("Show", SendMessageOptions.DontRequireReceiver);
		ButtonExitNews.BroadcastMessage("Show", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Same rule as the FlagNewNews setter, without the pref check: open news on the next frame
	/// unless it is already open, in which case just clear ShowNewsOnStart.
	/// </summary>
	void EvRemoteNotificationReceived(IDictionary vDictionary)
	{
		if(!news_mode)
		{
			m_bShowNews = true;
		}
		else
		{
			PlayerPrefs.SetInt("ShowNewsOnStart",0);
		}
	}
}
