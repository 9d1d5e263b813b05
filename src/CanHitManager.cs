/*
 * The minigame's rules. A stage of _PlayTime seconds starts when the teaser's Play is first
 * pressed, on a confirmed restart and on Continue. Cans carry letters: hitting the next letter of
 * the current word scores _PointsCorrectCan times the multiplier and a second of extra time; a
 * wrong letter resets the word and the multiplier; a finished word raises the multiplier, moves
 * to the next word and starts the SlowMotion beside this component, during which every can hit
 * scores. Time cans add their seconds. The clock runs in real seconds while the game runs at its
 * stage speed (time scale 2, as on the stage panel), so slow motion and the dialogs that freeze
 * the game stop it. When it runs out the stage is over. A stage that ends, by its time, by a
 * confirmed restart or by leaving to the menu, stores a better score under CK3HiScore and
 * reports it to the CK2_Minigame board. An application pause shows the "Pause"
 * dialog, whose button resumes; "back to main menu" confirmed loads the menu level.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(SlowMotion))]
public class CanHitManager : MonoBehaviour
{
    public static event Action<int> EventStartGame;
    public static event Action<CharCan, int, int, int> EventHitCorrectCan;
    public static event Action<int, int> EventHitWrongCan;
    public static event Action<int> EventStringCompleted;
    public static event Action<CharCan, int, int, int> EventHitCanInSlowMotion;
    public static event Action<int> EventNewHiScore;
    public static event Action EventGameOver;
    public static event Action<bool> EventPauseEnabled;

    public string[] _Words = { "CAN", "HIT" };
    public int _PlayTime = 60;
    public int _PointsCorrectCan = 10;

    SlowMotion m_COSlowMotion;

    bool m_bPlayPressed;
    bool m_bStageRunning;
    bool m_bPaused;
    int m_nExtraTime;
    float m_fTimePassed;
    float m_fTimeLastFrame;

    int m_nPoints;
    int m_nMultiplier = 1;
    int m_nHiScore;
    int m_nWord;
    int m_nLetter;

    public string CurrentWord
    {
        get { return _Words[m_nWord]; }
    }
    public int CurrentLetterIndex
    {
        get { return m_nLetter; }
    }

    void Awake()
    {
        m_COSlowMotion = GetComponent<SlowMotion>();

        DialogGameAdvertise.EventBtnPlayPressed += EvBtnPlayPressed;
        DialogStagePanel.EventYesRestartPressed += StartGame;
        DialogStagePanel.EventYesBackToMainMenuPressed += EvYesBackToMainMenuPressed;
        DialogGameOver.EventBtnContinuePressed += StartGame;
        DialogPause.EvBtnPausePressed += EvBtnPausePressed;
        CharCan.EventHitByBall += EvHitCharCan;
        TimeCan.EventHitByBall += EvHitTimeCan;

        m_nHiScore = PlayerPrefs.GetInt("CK3HiScore", 0);
        m_fTimeLastFrame = Time.realtimeSinceStartup;
    }
    void OnDestroy()
    {
        DialogGameAdvertise.EventBtnPlayPressed -= EvBtnPlayPressed;
        DialogStagePanel.EventYesRestartPressed -= StartGame;
        DialogStagePanel.EventYesBackToMainMenuPressed -= EvYesBackToMainMenuPressed;
        DialogGameOver.EventBtnContinuePressed -= StartGame;
        DialogPause.EvBtnPausePressed -= EvBtnPausePressed;
        CharCan.EventHitByBall -= EvHitCharCan;
        TimeCan.EventHitByBall -= EvHitTimeCan;
    }
    void Update()
    {
        float fTimeNow = Time.realtimeSinceStartup;

        if (m_bStageRunning && Time.timeScale >= 2.0f)
        {
            m_fTimePassed += fTimeNow - m_fTimeLastFrame;

            if (TimeLeft() <= 0)
                GameOver();
        }

        m_fTimeLastFrame = fTimeNow;
    }
    void OnApplicationPause(bool bPause)
    {
        m_fTimeLastFrame = Time.realtimeSinceStartup;

        if (bPause && m_bStageRunning && !m_bPaused && Time.timeScale > 0)
        {
            m_bPaused = true;

            if (EventPauseEnabled != null)
                EventPauseEnabled(true);

            TSingleton<DialogManager>.singleton.ShowDialog("Pause");
        }
    }
    float TimeLeft()
    {
        return _PlayTime + m_nExtraTime - m_fTimePassed;
    }
    void StartGame()
    {
        StoreHiScore();
        m_COSlowMotion.Cancel();

        m_bStageRunning = true;
        m_bPaused = false;
        m_nExtraTime = 0;
        m_fTimePassed = 0;
        m_fTimeLastFrame = Time.realtimeSinceStartup;

        m_nPoints = 0;
        m_nMultiplier = 1;
        m_nWord = 0;
        m_nLetter = 0;

        if (EventStartGame != null)
            EventStartGame(_PlayTime);
    }
    void GameOver()
    {
        m_bStageRunning = false;
        StoreHiScore();

        if (EventGameOver != null)
            EventGameOver();
    }
    void StoreHiScore()
    {
        if (m_nPoints > m_nHiScore)
        {
            m_nHiScore = m_nPoints;
            PlayerPrefs.SetInt("CK3HiScore", m_nHiScore);

            TSingleton<TGameCenterWrapper>.singleton.ReportScore(m_nHiScore, "CK2_Minigame");

            if (EventNewHiScore != null)
                EventNewHiScore(m_nHiScore);
        }
    }
    void EvHitCharCan(CharCan coCan)
    {
        if (!m_bStageRunning)
            return;

        if (m_COSlowMotion.IsEnabled)
        {
            int nCanPoints = m_COSlowMotion.PointsHitCan;
            m_nPoints += nCanPoints;

            if (EventHitCanInSlowMotion != null)
                EventHitCanInSlowMotion(coCan, m_nPoints, m_nMultiplier, nCanPoints);

            return;
        }

        string strWord = CurrentWord;

        if (!string.Equals(coCan._Letter, strWord[m_nLetter].ToString(), StringComparison.OrdinalIgnoreCase))
        {
            m_nLetter = 0;
            m_nMultiplier = 1;

            if (EventHitWrongCan != null)
                EventHitWrongCan(m_nLetter, m_nMultiplier);

            return;
        }

        m_nPoints += _PointsCorrectCan * m_nMultiplier;
        m_nExtraTime++;

        if (EventHitCorrectCan != null)
            EventHitCorrectCan(coCan, m_nPoints, m_nMultiplier, m_nLetter);

        m_nLetter++;

        if (m_nLetter >= strWord.Length)
        {
            m_nLetter = 0;
            m_nWord = (m_nWord + 1) % _Words.Length;
            m_nMultiplier++;

            if (EventStringCompleted != null)
                EventStringCompleted(m_nMultiplier);

            m_COSlowMotion.Enable(_PointsCorrectCan * m_nMultiplier);
        }
    }
    void EvHitTimeCan(TimeCan coCan)
    {
        if (m_bStageRunning)
            m_nExtraTime += coCan._ExtraSeconds;
    }
    void EvBtnPlayPressed()
    {
        if (m_bPlayPressed)
            return;

        m_bPlayPressed = true;
        StartGame();
    }
    void EvBtnPausePressed()
    {
        if (!m_bPaused)
            return;

        m_bPaused = false;

        if (EventPauseEnabled != null)
            EventPauseEnabled(false);
    }
    void EvYesBackToMainMenuPressed()
    {
        StoreHiScore();
        Application.LoadLevel(1);
    }
}
