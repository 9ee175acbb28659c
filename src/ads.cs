/*
 * Holds static ad state and routes ad requests between Unity Ads and an ad_service object, while
 * the instance gets Chartboost-named callbacks that set the global click lock and reward flags.
 * ShowAd and ShowAdForce limit interstitials with timeToShow, which each attempt pushes 480, 600
 * or 720 seconds ahead. ShowAdForceUnity and ShowAdForceAdMob fall back to each other, and each of
 * them counts down a counter that wraps back to maxCounter. Awake starts Unity Ads and keeps the
 * object across scene loads.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class ads : MonoBehaviour
{
    public static int maxCounter = 1;

    public static int counter;
    public static bool rewardUp;
    public static int adMob;
    private static bool noAd;


    public static bool isVideoCached;
    public static int counterAD;
    public static bool innap;
    public static float timeToShow;
    public static ad_service ad;

    public static void hide_smart()
    {
        ad.HideSmart();
    }
    public static void show_inter()
    {
        ad.ShowInter();
    }



    public static void ShowAd()
    {
        
        ShowAdForce();
    }
    public static void ResetTime(int seconds)
    {
        timeToShow = Time.time + seconds;
    }
    public static void ShowAdForce()
    {
        // The cooldown restarts even when Unity Ads had no ad ready.
        if ((Time.time > timeToShow)&& (GameSettings.adEnable))
        {

            if (Advertisement.IsReady())
            {
                Advertisement.Show();
            }
            innap = Prefs.GetBool("innap");
            if (!innap)
            {
                // For example, with level_exp 12 and no innap flag, the 480-second wait is
                // overwritten and timeToShow becomes now plus 600.
                ResetTime(480);
                if (GameSettings.level_exp > 10)
                {
                    ResetTime(600);
                }
            }
            else
            {
                ResetTime(720);
            }
        }
    }
    public static void ShowAdForceAdMob()
    {
        adMob++;

        // Every fourth call hands off to Unity Ads: adMob goes 1, 2, 3, then 4, which resets it to
        // 0.
        if (adMob > 3)
        {
            adMob = 0;
            ShowAdForceUnity();
        }
        // With maxCounter 1 and counter 0, counter is reset to 1 and then drops to 0 again.
        if (counter <= 0)
        {
            counter = maxCounter;
        }
        counter--;
    }
    public static void ShowAdForceUnity()
    {

        if (Advertisement.IsReady())
        {
            Advertisement.Show ();
        }
        else
        {
            // The recursion stops because ShowAdForceAdMob calls back only when adMob passes 3,
            // and it resets adMob to 0 first.
            ShowAdForceAdMob();
        }
        if (counter <= 0)
        {
            counter = maxCounter;
        }
        counter--;
    }

    public static void ShowRewardVideo()
    {

        // Only sets the flag, which tells the failure callback to show the no-video dialog.
        rewardUp = true;
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
        innap = Prefs.GetBool("innap");
        counterAD = 0;
    }
    void ChartboostAdAgent_OnReceiveAdRewardedVideo(string location)
    {
        isVideoCached = true;
    }

    void ChartboostAdAgent_OnFailedToReceiveAdRewardedVideo(string location, string err)
    {
        // Runs before rewardUp is cleared, since openOK shows the dialog only while rewardUp is
        // set.
        openOK();
        GameSettings.cliclLock = false;
        rewardUp = false;
        isVideoCached = false;
    }

    void ChartboostAdAgent_OnDismissScreenRewardedVideo(string location)
    {
        GameSettings.cliclLock = false;
        rewardUp = false;
    }

    void ChartboostAdAgent_OnPresentScreenRewardedVideo(string location)
    {
        GameSettings.cliclLock = true;
        rewardUp = false;
    }

    void ChartboostAdAgent_OnAdRewardedVideoCompleted(string location, int reward)
    {
        GameSettings.AddMoney(reward);
        GameSettings.cliclLock = false;
        rewardUp = false;
    }

    void ChartboostAdAgent_OnFailedToReceiveAdInterstitial(string location, string err)
    {
        if (err == "NO_AD_FOUND")
        {
            // A second NO_AD_FOUND in a row, with no receive or present in between, falls back to
            // ShowAdForceAdMob.
            if (noAd)
            {
                ShowAdForceAdMob();
            }
            noAd = true;
        }
    }
    void ChartboostAdAgent_OnReceiveAdInterstitial(string location)
    {
        noAd = false;
    }


    void ChartboostAdAgent_OnDismissScreenInterstitial(string location)
    {
        GameSettings.cliclLock = false;
    }

    void ChartboostAdAgent_OnAdInterstitialClicked(string location)
    {
        GameSettings.cliclLock = false;
    }

    void ChartboostAdAgent_OnPresentScreenInterstitial(string location)
    {
        noAd = false;
        GameSettings.cliclLock = true;
    }


    static void openOK()
    {
        if (rewardUp)
        {
            // Builds the dialog from the "ok" prefab in Resources at the origin.
            MessageDialog yes = ((GameObject)Instantiate(Resources.Load("ok"), Vector3.zero, default(Quaternion))).GetComponent<MessageDialog>();
            yes.SetWin("No video", "No videos to watch", true);



            rewardUp = false;
        }
    }
    // Use this for initialization
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
