/*
 * Drives the in-game HUD: score, multiplier, best score, the round clock, and the IAP, Mute,
 * Restart and ZajawkaButton buttons. It listens to static game events registered in Awake and
 * removed in OnDestroy, and its Update runs the clock only after EvStartGame enables it, until
 * EvGameOver disables it. Restart and back-to-menu presses freeze the game by saving
 * Time.timeScale and setting it to 0, show the "Are You Sure" dialog, and finish in a one-shot
 * confirm handler that restores or restarts. Its own static events report each button and
 * confirmation outcome.
 */
using System;
using UnityEngine;

public class DialogStagePanel : TDialog
{
    public static event Action EventBtnZajawkaPressed;
    public static event Action EventBtnBackToMainMenuPressed;
    public static event Action EventBtnRestartPressed;

    public static event Action EventYesRestartPressed;
    public static event Action EventNoRestartPressed;
    public static event Action EventYesBackToMainMenuPressed;
    public static event Action EventNoBackToMainMenuPressed;

    public Animation _AnimBounceMultiplie;
    public MeshRenderer _IconMute;
    public Texture _TextureSoundOn;
    public Texture _TextureSoundOff;

    public TextMesh _Points;
    public TextMesh _Multiplier;
    public TextMesh _Time;
    public TextMesh _MyBest;
    public DialogInOut _MultiplierInOut;
    public GameObject _NewHiScore;
    public DialogInOut _BtnZajawkaMove;
    public AudioSource _SfxBtnClick;
    public AudioSource _SfxTickTak;
    public AnimationCurve _PichTickTak;
    public AudioSource _SfxNakrecanie;

    int m_nPlayTime = 60;
    int m_nMultiplier = 1;
    /// <summary>
    /// Time.timeScale saved before a freeze and put back when it ends; the default of 2 matches the
    /// scale EvStartGame sets.
    /// </summary>
    float m_fTimeScale = 2;
    bool m_bSlowMotionEnabled;
    /// <summary>
    /// Seconds added to the round: one per correct can plus each time can's _ExtraSeconds.
    /// </summary>
    int m_nExtraTime;
    int m_nHiScore;

    float m_fTimeStartStage;
    /// <summary>
    /// Real seconds of play counted by Update; set to the full allowance on game over so no time
    /// remains.
    /// </summary>
    float m_fTimePassed;
    float m_fTimeLastFrame;
    /// <summary>
    /// Tick accumulator for the last ten seconds; starting at 1 makes the first tick fire at once.
    /// </summary>
    float m_fSecondPassed = 1;
    /// <summary>
    /// Button latched on press and acted on at release; empty means none is pending.
    /// </summary>
    string m_strLastButtonPressed = string.Empty;
   
    public override void Awake ()
    {
        base.Awake();

        // Each subscription here has a matching removal in OnDestroy, since these events are
        // static and outlive this object.
        CanHitManager.EventHitCorrectCan += EvHitCorrectCan;
        CanHitManager.EventHitWrongCan += EvHitWrongCan;
        CanHitManager.EventStartGame += EvStartGame;
        CanHitManager.EventGameOver += EvGameOver;
        CanHitManager.EventStringCompleted += EvStringCompleted;
        CanHitManager.EventNewHiScore += EvNewHiScore;
        CanHitManager.EventPauseEnabled += EvPauseEnabled;
        DialogGameOver.EventBtnContinuePressed += EvBtnContinuePressed;
        SlowMotion.EventSlowMotionEnabled += EvSlowMotionEnabled;
        SlowMotion.EventSlowMotionDisabled += EvSlowMontionDisabled;
        CanHitManager.EventHitCanInSlowMotion += EvHitCanInSlowMotion;
        DialogGameAdvertise.EventBtnPlayPressed += EvDialogAdvertiseBtnPlayPressed;
        TimeCan.EventHitByBall += EvHitTimeCanByBall;
        DialogGameAdvertise.EventEndHiding += EvDialogGameAdvertiseEndHiding;
        GameOver.EventBtnExitPressed += EvGameOverBtnExitPressed;

        _MultiplierInOut._EvEndHiding += EvEndHidingMultiplier;
       
        // MuteSound 1 means muted; volume and icon follow the stored flag at startup.
        if(CommonStatus.MuteSound==1)
        {
            AudioListener.volume = 0.0f;
            _IconMute.material.SetTexture("_MainTex", _TextureSoundOff);
        }
        else
        {
            AudioListener.volume = 1.0f;
            _IconMute.material.SetTexture("_MainTex", _TextureSoundOn);
        }

        _Points.text = "0";
        _Time.text = "01:00";

        _NewHiScore.SetActive(false);


        // Best score comes from the PlayerPrefs key CK3HiScore, default 0; this class reads it but
        // does not write it.
        m_nHiScore = PlayerPrefs.GetInt("CK3HiScore", 0);
        _MyBest.text = m_nHiScore.ToString();

    }

   
    public override void OnDestroy()
    {
        base.OnDestroy();

        CanHitManager.EventHitCorrectCan -= EvHitCorrectCan;
        CanHitManager.EventHitWrongCan -= EvHitWrongCan;
        CanHitManager.EventStartGame -= EvStartGame;
        CanHitManager.EventGameOver -= EvGameOver;
        CanHitManager.EventStringCompleted -= EvStringCompleted;
        CanHitManager.EventNewHiScore -= EvNewHiScore;
        CanHitManager.EventPauseEnabled -= EvPauseEnabled;
        DialogGameOver.EventBtnContinuePressed -= EvBtnContinuePressed;
        SlowMotion.EventSlowMotionEnabled -= EvSlowMotionEnabled;
        SlowMotion.EventSlowMotionDisabled -= EvSlowMontionDisabled;
        CanHitManager.EventHitCanInSlowMotion -= EvHitCanInSlowMotion;
        DialogGameAdvertise.EventBtnPlayPressed -= EvDialogAdvertiseBtnPlayPressed;
        DialogGameAdvertise.EventEndHiding -= EvDialogGameAdvertiseEndHiding;
        TimeCan.EventHitByBall -= EvHitTimeCanByBall;
        GameOver.EventBtnExitPressed -= EvGameOverBtnExitPressed;

       
        
    }
	void Start ()
    {
        // Keeps the clock off until EvStartGame sets enabled.
        enabled = false;
	}
	void Update ()
    {
        float fDeltaTime;

        // The clock runs only at Time.timeScale 2 or above, as EvStartGame sets; at 0, while
        // paused or confirming, it stands still, and because m_fTimeLastFrame still moves every
        // frame the frozen span is never counted later.
        if (Time.timeScale >= 2.0f)
        {
            // Real time is used, so the doubled game speed does not double the clock.
            fDeltaTime = Time.realtimeSinceStartup - m_fTimeLastFrame;

            m_fTimePassed += fDeltaTime;

            // Adding 1 before truncating rounds the remaining time up: 9.3 s shows 10, 0.4 s shows
            // 1, -0.5 gives 0, and from -2 down the result is negative and clamped to 0 below.
            int nSeconds = (int)((m_nPlayTime + m_nExtraTime - m_fTimePassed) + 1);

            if (nSeconds < 0)
            {
                nSeconds = 0;
                                                                  
            }
            else
            {
                if (nSeconds <= 10)
                {
                    m_fSecondPassed += fDeltaTime ;
                    if (m_fSecondPassed >= 1)
                    {

                        // Pitch comes from the curve, read at 0 with 10 s shown and at 0.9 with 1
                        // s shown.
                        _SfxTickTak.pitch = _PichTickTak.Evaluate(1.0f - nSeconds / 10.0f);
                        _SfxTickTak.Play();

                        // Subtracting rather than zeroing keeps the overshoot, so ticks stay one
                        // real second apart on average.
                        m_fSecondPassed--;
                    }
                }
                else
                {
                    // Reset while above ten seconds so the tick at 10 sounds on the first frame
                    // there.
                    m_fSecondPassed = 1;
                }
            }
            
            SetTime(nSeconds);
        }




        m_fTimeLastFrame = Time.realtimeSinceStartup;
	}
    /// <summary>
    /// Runs on both suspend and resume; resetting the frame mark drops the time spent suspended
    /// from the clock.
    /// </summary>
    void OnApplicationPause (bool bPause)
    {
        m_fTimeLastFrame = Time.realtimeSinceStartup;
    }
    protected override void ButtonPressed(string strName, int nTouchID, Vector3 vPos, Camera coCamera)
    {

        // Only the first press is latched; further presses before release are ignored and make no
        // click.
        if (string.IsNullOrEmpty(m_strLastButtonPressed))
        {
            _SfxBtnClick.Play();

            m_strLastButtonPressed = strName;
        }
    }
    
    public override void EvMouseButtonUp(int nID, Vector3 vPos, Camera coCamera)
    {
        // Acts on release for whichever button was latched, wherever the pointer ends up; the
        // latch is cleared afterwards so the next press counts.
        if(!string.IsNullOrEmpty(m_strLastButtonPressed))
        {

            switch (m_strLastButtonPressed)
            {
                // IAP leads into the back-to-menu flow; the pressed button gets Push and the
                // others are hidden.
                case "IAP":
                    EvBtnBackToMainMenuPressed();

                    GetButtonCollider("IAP").SendMessage("Push", SendMessageOptions.DontRequireReceiver);
                    GetButtonCollider("Mute").SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
                    GetButtonCollider("Restart").SendMessage("Hide", SendMessageOptions.DontRequireReceiver);

                    _BtnZajawkaMove.Visible = false;
                    break;
                case "Mute":
                    EvBtnMutePressed();
                    GetButtonCollider("Mute").SendMessage("Push", SendMessageOptions.DontRequireReceiver);
                    break;
                // Restart hides IAP and Mute; EvConfirmRestartPressed shows them again.
                case "Restart":
                    EvBtnRestartPressed();
                    GetButtonCollider("Restart").SendMessage("Push", SendMessageOptions.DontRequireReceiver);
                    GetButtonCollider("IAP").SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
                    GetButtonCollider("Mute").SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
                    _BtnZajawkaMove.Visible = false;

                    break;

                case "ZajawkaButton":
                    EvBtnZajawkaPressed();
                    break;
            }

            m_strLastButtonPressed = string.Empty;
        }
        
    }
    /// <summary>
    /// Splits seconds into zero-padded minutes and seconds, so 75 gives 01:15; zero or less shows
    /// 00:00.
    /// </summary>
    void SetTime(int nSeconds)
    {
        if (nSeconds > 0)
        {
            int nMinutes = nSeconds / 60;
            int nSecondsPart = nSeconds - (nMinutes * 60);

            _Time.text = nMinutes.ToString("D2") + ":" + nSecondsPart.ToString("D2");
        }
        else
        {
            _Time.text = "00:00";
        }
    }

    void EvBtnBackToMainMenuPressed()
    {
        // With time left the player must confirm; once time has run out, as EvGameOver forces, the
        // exit event fires at once and the saved time scale is put back.
        if (m_nPlayTime + m_nExtraTime - m_fTimePassed > 0)
        {
            _SfxNakrecanie.Stop();

            m_fTimeScale = Time.timeScale;
            Time.timeScale = 0.0f;

            // Subscribed per showing; EvConfirmMainMenuPressed removes itself on the first answer.
            DialogConfirm.EventButtonPressed += EvConfirmMainMenuPressed;
            TSingleton<DialogManager>.singleton.ShowDialog("Are You Sure");
            
            if (EventBtnBackToMainMenuPressed != null)
                EventBtnBackToMainMenuPressed();
        }
        else
        {
            if (EventYesBackToMainMenuPressed != null)
                EventYesBackToMainMenuPressed();

            Time.timeScale = m_fTimeScale;
        }
    }
    /// <summary>
    /// Pausing hides the buttons, then saves and zeroes the time scale; resuming shows them and
    /// restores that saved value.
    /// </summary>
    void EvPauseEnabled(bool bEnabled)
    {
        if (bEnabled)
        {
            GetButtonCollider("IAP").SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
            GetButtonCollider("Restart").SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
            GetButtonCollider("Mute").SendMessage("Hide", SendMessageOptions.DontRequireReceiver);

            _BtnZajawkaMove.Visible = false;
            _SfxNakrecanie.Stop();
            m_fTimeScale = Time.timeScale;
            Time.timeScale = 0.0f;
        }
        else
        {
            GetButtonCollider("Restart").SendMessage("Show", SendMessageOptions.DontRequireReceiver);
            GetButtonCollider("IAP").SendMessage("Show", SendMessageOptions.DontRequireReceiver);
            GetButtonCollider("Mute").SendMessage("Show", SendMessageOptions.DontRequireReceiver);
            _BtnZajawkaMove.Visible = true;

            _SfxNakrecanie.Play();

            Time.timeScale = m_fTimeScale;


        }
    }
    /// <summary>
    /// Toggles the shared mute flag, listener volume and icon together.
    /// </summary>
    void EvBtnMutePressed()
    {
        if(CommonStatus.MuteSound==1)
        {
            CommonStatus.MuteSound = 0;
            AudioListener.volume = 1.0f;
            _IconMute.material.SetTexture("_MainTex", _TextureSoundOn);
        }
        else
        {
            _IconMute.material.SetTexture("_MainTex", _TextureSoundOff);
            CommonStatus.MuteSound = 1;
            AudioListener.volume = 0.0f;
        }
    }
    /// <summary>
    /// Same freeze pattern as the back-to-menu path; the answer arrives in EvConfirmRestartPressed.
    /// </summary>
    void EvBtnRestartPressed()
    {

        _SfxNakrecanie.Stop();

        m_fTimeScale = Time.timeScale;
        Time.timeScale = 0.0f;

        DialogConfirm.EventButtonPressed += EvConfirmRestartPressed;
        TSingleton<DialogManager>.singleton.ShowDialog("Are You Sure");

        if (EventBtnRestartPressed != null)
            EventBtnRestartPressed();
    }
    void EvBtnZajawkaPressed()
    {
        _SfxNakrecanie.Stop();
        _BtnZajawkaMove.Visible = false;

        TSingleton<DialogManager>.singleton.ShowDialog("CK3Zajawka");

        if (EventBtnZajawkaPressed != null)
            EventBtnZajawkaPressed();
    }

    /// <summary>
    /// YES restarts through EvStartGame, which sets the time scale to 2 itself; NO restores the
    /// saved scale. Either way the buttons and sound resume.
    /// </summary>
    void EvConfirmRestartPressed(TDialog.EButtonType eButtonType)
    {
        DialogConfirm.EventButtonPressed -= EvConfirmRestartPressed;

        if (eButtonType == TDialog.EButtonType.YES)
        {
            EvStartGame(m_nPlayTime);

            if (EventYesRestartPressed != null)
                EventYesRestartPressed();
        }
        else
        {
            if (EventNoRestartPressed != null)
                EventNoRestartPressed();

            Time.timeScale = m_fTimeScale;
        }

        GetButtonCollider("IAP").SendMessage("Show", SendMessageOptions.DontRequireReceiver);
        GetButtonCollider("Mute").SendMessage("Show", SendMessageOptions.DontRequireReceiver);
        _BtnZajawkaMove.Visible = true;

        _SfxNakrecanie.Play();
    }
    /// <summary>
    /// The saved time scale is restored on both answers; buttons and sound return only on NO.
    /// </summary>
    void EvConfirmMainMenuPressed(TDialog.EButtonType eButtonType)
    {
        DialogConfirm.EventButtonPressed -= EvConfirmMainMenuPressed;

        if (eButtonType == TDialog.EButtonType.YES)
        {
            if (EventYesBackToMainMenuPressed != null)
                EventYesBackToMainMenuPressed();
        }
        else
        {
            if (EventNoBackToMainMenuPressed != null)
                EventNoBackToMainMenuPressed();

            GetButtonCollider("IAP").SendMessage("Show", SendMessageOptions.DontRequireReceiver);
            GetButtonCollider("Restart").SendMessage("Show", SendMessageOptions.DontRequireReceiver);
            GetButtonCollider("Mute").SendMessage("Show", SendMessageOptions.DontRequireReceiver);
            _BtnZajawkaMove.Visible = true;

            _SfxNakrecanie.Play();
        }

        Time.timeScale = m_fTimeScale;
        
    }
	/// <summary>
	/// nPoints is the running total and is shown as is; each correct hit also grants one extra
	/// second.
	/// </summary>
	void EvHitCorrectCan (CharCan coCan, int nPoints, int nMultiplier, int nLetterIndex)
    {
        m_nExtraTime ++;

        _Points.text = nPoints.ToString();
        _Multiplier.text = nMultiplier.ToString();

        if(nPoints > m_nHiScore)
        {
            // The new-best marker is shown and localized once per round; EvStartGame hides it
            // again.
            if(!_NewHiScore.activeSelf)
            {
                _NewHiScore.SetActive(true);

                _NewHiScore.GetComponent<LocalizationTexture>().UpdateText();
            }

            m_nHiScore = nPoints;

            _MyBest.text = m_nHiScore.ToString();
        }
    }
    /// <summary>
    /// Slow-motion hits update score and best but grant no time and leave the multiplier text
    /// alone.
    /// </summary>
    void EvHitCanInSlowMotion(CharCan coCan, int nPoints, int nMultiplier, int nCanPoints)
    {
        _Points.text = nPoints.ToString();


        if (nPoints > m_nHiScore)
        {
            if (!_NewHiScore.activeSelf)
            {
                _NewHiScore.SetActive(true);
            }

            m_nHiScore = nPoints;

            _MyBest.text = m_nHiScore.ToString();
        }
    }


    /// <summary>
    /// Stored only; the value is shown when slow motion ends.
    /// </summary>
    void EvStringCompleted(int nMultiplier)
    {
        m_nMultiplier = nMultiplier;
    }
    /// <summary>
    /// When _MultiplierInOut raises _EvEndHiding, EvEndHidingMultiplier resets the text to 1.
    /// </summary>
    void EvHitWrongCan (int nCurrentLetter, int nMultiplier)
    {
        _AnimBounceMultiplie.Stop();
        _MultiplierInOut.Visible = false;
    }
    /// <summary>
    /// Resets the clock to the given allowance and sets Time.timeScale to 2, the scale Update needs
    /// to count, then enables Update.
    /// </summary>
    void EvStartGame (int _PlayTime)
    {
        m_nPlayTime = _PlayTime;
        m_nExtraTime = 0;
        m_fTimeStartStage = Time.realtimeSinceStartup;
        m_fTimeLastFrame = m_fTimeStartStage;
        m_fTimePassed = 0;
        m_fSecondPassed = 1;
        SetTime(_PlayTime);

        _Points.text = "0";
        _Multiplier.text = "1";

        _AnimBounceMultiplie.Stop();
        _MultiplierInOut.Visible = false;

        _NewHiScore.SetActive(false);

        Time.timeScale = 2.0f;
        enabled = true;

        _BtnZajawkaMove.Visible = true;
    }
    void EvGameOver ()
    {
        _BtnZajawkaMove.Visible = false;
        // Marks all time used, so the back-to-menu check sees none left and exits without
        // confirming.
        m_fTimePassed = m_nPlayTime + m_nExtraTime;

        SetTime(0);

        enabled = false;

        GetButtonCollider("Restart").SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
        GetButtonCollider("IAP").SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
        GetButtonCollider("Mute").SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
        _BtnZajawkaMove.Visible = false;
    }
    void EvGameOverBtnExitPressed()
    {
        if (EventYesBackToMainMenuPressed != null)
            EventYesBackToMainMenuPressed();
    }
    /// <summary>
    /// Restarts with the same allowance; EvStartGame shows ZajawkaButton, which is then hidden
    /// again.
    /// </summary>
    void EvBtnContinuePressed()
    {
        
        EvStartGame(m_nPlayTime);

        GetButtonCollider("Restart").SendMessage("Show", SendMessageOptions.DontRequireReceiver);
        GetButtonCollider("IAP").SendMessage("Show", SendMessageOptions.DontRequireReceiver);
        GetButtonCollider("Mute").SendMessage("Show", SendMessageOptions.DontRequireReceiver);

        _BtnZajawkaMove.Visible = false;

    }
    void EvSlowMotionEnabled(int nPointsHitCan)
    {
        m_bSlowMotionEnabled = true;
    }
    /// <summary>
    /// A multiplier above 2 bounces its label; at 2 or less it is shown through _MultiplierInOut
    /// instead.
    /// </summary>
    void EvSlowMontionDisabled()
    {
        m_bSlowMotionEnabled = false;

        _Multiplier.text = m_nMultiplier.ToString();
        if (m_nMultiplier > 2)
            _AnimBounceMultiplie.Play();
        else
            _MultiplierInOut.Visible = true;


    }
    /// <summary>
    /// Updates the stored best only; the label is left as is.
    /// </summary>
    void EvNewHiScore(int nNewHiScore)
    {
        m_nHiScore = nNewHiScore;
    }
    void EvDialogAdvertiseBtnPlayPressed()
    {
        _BtnZajawkaMove.Visible = true;
        _SfxNakrecanie.Play();
    }
    void EvEndHidingMultiplier()
    {
        _Multiplier.text = "1";
    }
    void EvHitTimeCanByBall(TimeCan coTimeCan)
    {
        m_nExtraTime += coTimeCan._ExtraSeconds;
    }
    /// <summary>
    /// One-shot: it removes itself, then broadcasts Show to each button and its children.
    /// </summary>
    void EvDialogGameAdvertiseEndHiding ()
    {
        DialogGameAdvertise.EventEndHiding -= EvDialogGameAdvertiseEndHiding;

        GetButtonCollider("IAP").gameObject.BroadcastMessage("Show", SendMessageOptions.DontRequireReceiver);
        GetButtonCollider("Mute").gameObject.BroadcastMessage("Show", SendMessageOptions.DontRequireReceiver);
        GetButtonCollider("Restart").gameObject.BroadcastMessage("Show", SendMessageOptions.DontRequireReceiver);
    }
    /// <summary>
    /// ESC hides the buttons and then runs the same back-to-menu flow as IAP.
    /// </summary>
    public override void EvKeyESCPressed()
    {
        GetButtonCollider("Restart").SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
        GetButtonCollider("IAP").SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
        GetButtonCollider("Mute").SendMessage("Hide", SendMessageOptions.DontRequireReceiver);

        _BtnZajawkaMove.Visible = false;

        EvBtnBackToMainMenuPressed();
    }
    
   
    
    
    
}
