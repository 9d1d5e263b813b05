/*
 * Starts a Flurry session on the persistent launcher object and logs game start and each return
 * from pause. On the first run with network access it also logs device, build and integrity
 * details once.
 */
using UnityEngine;

public class FlurryLauncher : MonoBehaviour
{
    public string flurryApiKeyIOS = "YOUR_FLURRY_IOS_API_KEY";
    public string flurryApiKeyAndroid = "YOUR_FLURRY_ANDROID_API_KEY";

    private void Start()
    {
        // This object is persistent throughout all scenes
        Object.DontDestroyOnLoad(this.gameObject);

        FlurryAnalytics.startSession(flurryApiKeyIOS);

        FlurryAnalytics.logEvent("Game started");

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // A missing key reads as 0, so this block runs until the flag is set below; a launch
            // without network leaves it unset, so it is tried again on a later launch.
            if (PlayerPrefs.GetInt("WelcomeData") == 0)
            {
                FlurryAnalytics.logEvent("Fresh install");

                FlurryAnalytics.logEvent("device: " + iPhoneSettings.generation + ", " + EtceteraTwoBinding.isJailBroken());
                FlurryAnalytics.logEvent("build: 1.06, " + EtceteraTwoBinding.isCracked(1275));
                FlurryAnalytics.logEvent("patched: " + EtceteraTwoBinding.isInfoPlistPatched());

                PlayerPrefs.SetInt("WelcomeData", 1);
            }
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            FlurryAnalytics.logEvent("Return from pause");
        }
    }
}
