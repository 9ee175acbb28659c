using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Game.Tests
{
    // Ads and rewards through ads, ad_service, addSteps and in_game, with the Unity Ads and AdMob stand-ins.
    public class AdsTests : GameTest
    {
        /// <summary>
        /// The ads component that Message invokes the network's handlers on. It sits on its own
        /// object so that it can be found by type.
        /// </summary>
        readonly ads network;

        public AdsTests()
        {
            MainCamera(kept: true);
            Host.Prefabs.Register();
            // The ads component is added only after the camera and the prefabs are in place.
            network = new GameObject("ads").AddComponent<ads>();
        }

        // A message of the ad network to the ads object.
        void Message(string name, params object[] args) =>
            typeof(ads).GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(network, args);

        [Fact]
        public void ForcedAdsWaitTheirTime()
        {
            GameSettings.adEnable = true;
            // Right after ResetTime(5), a forced ad is held back. After 260 frames one is shown,
            // the next is due 480 seconds later, and an immediate second call shows nothing.
            ads.ResetTime(5);
            ads.ShowAdForce();
            Assert.Equal(0, Advertisement.shown);
            Frames(260);
            ads.ShowAdForce();
            Assert.Equal(1, Advertisement.shown);
            Assert.Equal(Time.time + 480, ads.timeToShow, 3);
            ads.ShowAdForce();
            Assert.Equal(1, Advertisement.shown);

            ads.timeToShow = 0;
            (GameSettings.level_exp, Advertisement.ready) = (11, false);
            ads.ShowAdForce();
            Assert.Equal(1, Advertisement.shown);
            Assert.Equal(Time.time + 600, ads.timeToShow, 3);
            ads.timeToShow = 0;
            Prefs.SetBool("innap", true);
            ads.ShowAdForce();
            Assert.Equal(Time.time + 720, ads.timeToShow, 3);

            (ads.timeToShow, GameSettings.adEnable, Advertisement.ready) = (0, false, true);
            ads.ShowAdForce();
            Assert.Equal(1, Advertisement.shown);
        }

        [Fact]
        public void EveryFourthAdMobCallShowsAUnityAd()
        {
            // Calls 1 to 3 only count. The fourth shows a Unity ad and resets the counter to 0.
            for (int call = 1; call <= 3; call++) ads.ShowAdForceAdMob();
            Assert.Equal(0, Advertisement.shown);
            ads.ShowAdForceAdMob();
            Assert.Equal(1, Advertisement.shown);
            Assert.Equal(0, ads.adMob);

            // With no ad ready, the fourth call shows nothing and the counter is left at 1 instead
            // of going back to 0.
            Advertisement.ready = false;
            for (int call = 1; call <= 4; call++) ads.ShowAdForceAdMob();
            Assert.Equal(1, Advertisement.shown);
            Assert.Equal(1, ads.adMob);
        }

        [Fact]
        public void VideoMessagesRewardLockAndFallBack()
        {
            GameSettings.money = 100;
            // Presenting a video locks clicks. Completing it with 50 pays out, taking 100 to 150,
            // and unlocks. Dismissing it also unlocks.
            Message("ChartboostAdAgent_OnPresentScreenRewardedVideo", "main");
            Assert.True(GameSettings.cliclLock);
            Message("ChartboostAdAgent_OnAdRewardedVideoCompleted", "main", 50);
            Assert.Equal(150, GameSettings.money);
            Assert.False(GameSettings.cliclLock);
            Message("ChartboostAdAgent_OnPresentScreenRewardedVideo", "main");
            Message("ChartboostAdAgent_OnDismissScreenRewardedVideo", "main");
            Assert.False(GameSettings.cliclLock);

            // A failure with no video requested opens no dialog. After ShowRewardVideo, the same
            // failure shows the "No video" dialog and clears rewardUp.
            Message("ChartboostAdAgent_OnFailedToReceiveAdRewardedVideo", "main", "NO_AD_FOUND");
            Assert.Null(Object.FindObjectOfType<MessageDialog>());
            ads.ShowRewardVideo();
            Message("ChartboostAdAgent_OnFailedToReceiveAdRewardedVideo", "main", "NO_AD_FOUND");
            var dialog = Object.FindObjectOfType<MessageDialog>();
            Assert.Equal(("No video", "No videos to watch"), (dialog.title.text, dialog.text.text));
            Assert.False(ads.rewardUp);

            // The first interstitial failure leaves adMob at 0, and the second raises it to 1.
            Message("ChartboostAdAgent_OnFailedToReceiveAdInterstitial", "main", "NO_AD_FOUND");
            Assert.Equal(0, ads.adMob);
            Message("ChartboostAdAgent_OnFailedToReceiveAdInterstitial", "main", "NO_AD_FOUND");
            Assert.Equal(1, ads.adMob);
        }

        [Fact]
        public void AddStepsShowsAVideoForFiveSteps()
        {
            var steps = Make<spawFromMiniGame>();
            var add = Make<addSteps>();
            add.button = Button(2);
            add.button.AddComponent<Animator>();
            // isInitialized is set through reflection on the static property (null target), so the
            // first frame sees the network uninitialized.
            typeof(Advertisement).GetProperty("isInitialized").SetValue(null, false);
            EngineLoop.Frame();
            Assert.False(add.button.activeSelf);

            Advertisement.Initialize("game");
            Advertisement.ready = false;
            EngineLoop.Frame();
            Assert.False(add.button.activeSelf);
            Advertisement.ready = true;
            EngineLoop.Frame();
            Assert.True(add.button.activeSelf);
            Advertisement.ready = false;
            // Tapping while no ad is ready only fires "error". Once an ad is ready, a tap fires
            // "push", grants 5 steps and hides the button, and it stays hidden over the next 3
            // frames.
            Tap(add.button);
            Assert.Equal(new[] { "error" }, add.button.GetComponent<Animator>().triggers);
            Advertisement.ready = true;
            Tap(add.button);
            Assert.Equal(new[] { "error", "push" }, add.button.GetComponent<Animator>().triggers);
            Assert.Equal(5, steps.steps);
            Assert.False(add.button.activeSelf);
            Frames(3);
            Assert.False(add.button.activeSelf);
        }

        /// <summary>
        /// The unit ids are set before the first frame, and the next test expects that frame to
        /// pass them to the AdMob controller in the order Init, interstitial, banner.
        /// </summary>
        static ad_service Service()
        {
            var service = Make<ad_service>();
            (service.inter, service.baner) = ("inter-unit", "banner-unit");
            EngineLoop.Frame();
            return service;
        }

        [Fact]
        public void AdServiceRunsTheBannerAndInterstitials()
        {
            // "test" is loaded first so that the later load of "main_menu" is a real scene change.
            EngineLoop.Scenes["test"] = EngineLoop.Scenes["main_menu"] = () => { };
            Application.LoadLevel("test");
            EngineLoop.Frame();
            var service = Service();
            Assert.Same(service, ads.ad);
            var admob = SA_Singleton<AndroidAdMobController>.instance;
            Assert.Equal(new[] { "Init banner-unit", "SetInterstisialsUnitID inter-unit", "SetBannersUnitID banner-unit" }, admob.asked);
            service.ShowSmart();
            Assert.Contains("CreateAdBanner UpperCenter SMART_BANNER", admob.asked);
            EngineLoop.Frame();
            Assert.True(service.banner.IsShown);
            service.HideSmart();
            Assert.False(service.banner.IsShown);
            service.ShowInter();
            // The interstitial is loaded and then shown, so these are the last two requests.
            Assert.Equal(new[] { "LoadInterstitialAd", "ShowInterstitialAd" }, admob.asked.GetRange(admob.asked.Count - 2, 2));

            service.ShowSmart();
            // With the banner showing, leaving for "main_menu" is expected to hide it within two
            // frames.
            Application.LoadLevel("main_menu");
            Frames(2);
            Assert.False(service.banner.IsShown);
        }

        [Fact]
        public void InGameDialogLeavesOrStays()
        {
            EngineLoop.Scenes["main_menu"] = () => { };
            Service();
            // The menu button is at 0, with "yes" and "no" at (-2,-2) and (2,-2) as children of
            // the dialog, so hiding the dialog hides them too.
            var menu = Button(0).AddComponent<in_game>();
            menu.dialog = new GameObject("dialog");
            menu.dialog.AddComponent<Animator>();
            (menu.yes, menu.no) = (Button(-2, -2), Button(2, -2));
            menu.yes.transform.parent = menu.no.transform.parent = menu.dialog.transform;
            menu.dialog.SetActive(false);
            // The first tap opens the dialog with the "on" trigger, a second tap closes it, and
            // "no" also closes it.
            Tap(menu.gameObject);
            Assert.True(menu.dialog.activeSelf);
            Assert.Equal(new[] { "on" }, menu.dialog.GetComponent<Animator>().triggers);
            Tap(menu.gameObject);
            Assert.False(menu.dialog.activeSelf);
            Tap(menu.gameObject);
            Tap(menu.no);
            Assert.False(menu.dialog.activeSelf);
            Tap(menu.gameObject);
            // "yes" shows an interstitial, leaves the multiplayer room and loads "main_menu".
            Tap(menu.yes);
            Assert.Contains("ShowInterstitialAd", SA_Singleton<AndroidAdMobController>.instance.asked);
            Assert.Contains("LeaveRoom", SA_Singleton<GooglePlayRTM>.instance.asked);
            Assert.Equal("main_menu", Application.loadedLevelName);
        }
    }
}
