/*
 * Keeps achievement counters for the player. The instance counters are loaded from PlayerPrefs
 * when the component is enabled and written back when it is disabled, so between those two events
 * they live only in the private fields. The static instance set in Awake gives other scripts
 * access to them. Some setters also report progress to TGameCenterWrapper.singleton, while the
 * edge and box counters are static and go straight to PlayerPrefs on every access.
 */
using UnityEngine;

public class Achievements : MonoBehaviour 
{
    public static Achievements instance;
    private int local_HitBall;
    private int local_StrikesNo;
    private int local_CansHit;
    private int local_BombHitNo;

    void Awake() 
    {
        instance = this;
    }

    void OnEnable () 
    {
        local_HitBall = PlayerPrefs.GetInt("AchHitBall", 0);
        local_StrikesNo = PlayerPrefs.GetInt("AchStrikesNo", 0);
        local_CansHit = PlayerPrefs.GetInt("AchCansHit", 0);
        local_BombHitNo = PlayerPrefs.GetInt("achBombHN", 0);
    }
	
	void OnDisable () 
    {
		// Partial cans progress is reported here as a rounded percentage, e.g. 500 cans gives 500
		// * 100 / 2000 = 25. A count of 1999 gives 99.95, which rounds to 100 and is skipped, so
		// the 100 percent report is left to the CansHit setter.
		if (CansHit < 2000)
        {
            float percentage = Mathf.Round(CansHit * 100f / 2000f);
            if (percentage <= 99.0f)
            {
                TGameCenterWrapper.singleton.AwardAchievement("CK2_H03", percentage);
            }
        }    
        PlayerPrefs.SetInt("AchHitBall", local_HitBall);
        PlayerPrefs.SetInt("AchStrikesNo", local_StrikesNo);
        PlayerPrefs.SetInt("AchCansHit", local_CansHit);
        PlayerPrefs.SetInt("achBombHN", local_BombHitNo);
    }

    public void ResetAchievements() 
    {
        // Only the strike count is cleared; the other counters keep their values.
        local_StrikesNo = 0;
    }

    public void WallBallHit()
    {
        if (TGameCenterWrapper.singleton)
        {
            TGameCenterWrapper.singleton.AwardAchievement("Ck2_E01");
        }
    }

    public int HitBall
    {
        get
        {
            return local_HitBall;
        }

        set
        {
            local_HitBall = value;
        }
    }

    public int StrikesNo
    {
        get
        {
            return local_StrikesNo;
        }

        set
        {
            local_StrikesNo = value;
        }
    }

    public int CansHit
    {
        get
        {
            return local_CansHit;
        }
        set
        {
            // The full award is tied to the value 2000 itself, so a new value that skips over 2000
            // does not trigger it here.
            if (value == 2000)
            {
                TGameCenterWrapper.singleton.AwardAchievement("CK2_H03", 100f);
            }
            local_CansHit = value;
        }
    }

    public int BombHitNo
    {
        get
        {
            return local_BombHitNo;
        }

        set
        {
            local_BombHitNo = value;
        }
    }		

    /// <summary>
    /// Unlike the instance counters, this value has no cached field and is read from or written to
    /// PlayerPrefs on every access.
    /// </summary>
    public static int EdgeHitNo
    {
        get
        {
            return PlayerPrefs.GetInt("AchEdgeHitNo", 0);
        }

        set
        {
            PlayerPrefs.SetInt("AchEdgeHitNo", value);
        }
    }

    /// <summary>
    /// Values must be 1 - 2 - 4 - 8
    /// </summary>
    public static int BoxHit
    {
        get
        {
            return PlayerPrefs.GetInt("AchBoxHit", 0);
        }

        set
        {

            PlayerPrefs.SetInt("AchBoxHit", value);
            int maxBoxHitValue = 0;
            // The mask is 15 (bits 0 to 3), so the award needs all four bits in the stored value:
            // 15 awards it and 7 does not. The setter stores the value as given, so callers must
            // keep earlier bits themselves, e.g. BoxHit = BoxHit | 4.
            maxBoxHitValue = 1 << 0 | 1 << 1 | 1 << 2 | 1 << 3;
            if( (value & maxBoxHitValue) == maxBoxHitValue)
            {
                TGameCenterWrapper.singleton.AwardAchievement("CK2_S02");
            }
        }
    }
}
