/*
 * Provides one persistent ad front end for the game. Interstitials go through an AdMediator that
 * holds the registered networks. Rewarded videos go through RewardedVideoController, which uses
 * Unity Ads first and AdColony as fallback. AdController re-raises the networks' load, close and
 * reward events as its own. It pauses music when it shows an ad and resumes it in Update after a
 * close event. The static AdsDisabled flag blocks interstitial requests and shows and is saved to
 * PlayerPrefs.
 */
using AdDeals;
using GoogleMobileAds.Api;
using Loto.Protocols;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
namespace Loto
{
    public class AdController : MonoBehaviour
    {
        /// <summary>
        /// rewardedFailed is set by the rewarded failure handler and consumed in Update, which
        /// schedules one retry each time it is set.
        /// </summary>
        private bool rewardedFailed = false;
        private bool interstitialFailed = false;
        private AdMediator adMediator;
        private static AdController instance;
        private string customID;
        private bool resumeMusic;
        /// <summary>
        /// Time the current ad started showing; Update clears ShowingAd if no close event arrives
        /// within 120 seconds.
        /// </summary>
        private DateTime startedShow;
        private RewardedVideoController rewarded;
        public static bool AdsDisabled = false;
        public float IntervalBetweenRewardedLoadAttempt = 20;
        public float IntervalBetweenInterstitialLoadAttempt = 40;
        public bool AutoRetryInterstitial = true;
        public bool AutoRetryRewarded = true;

        private string adMobInterstitial = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
        private string adMobRewarded = "YOUR_ADMOB_REWARDED_UNIT_ID";

        public static bool NotDestroyed { get { return instance != null; } }
        /// <summary>
        /// Creates a GameObject carrying this component when no instance exists; AddComponent runs
        /// Awake, which also assigns instance and keeps the object across scene loads.
        /// </summary>
        public static AdController Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject obj = new GameObject("AdController");
                    instance = (AdController)obj.AddComponent(typeof(AdController));
                    UnityEngine.Object.DontDestroyOnLoad(instance);
                }
                return instance;
            }
        }

        public bool ShowingAd { get; private set; }
        public bool IsInterstitialLoaded { get { return adMediator.IsReady(); } }
        public bool IsRewardedLoaded { get { return rewarded != null && rewarded.IsReady(); } }

        public delegate void RewardedDelegate(object sender, Reward reward);
        public delegate void RewardedAdClosedDelegate(object sender, EventArgs e);
        public delegate void RewardedFailedToLoadDelegate(object sender, AdFailedToLoadEventArgs e);
        public delegate void RewardedAdLoadedDelegate(object sender, EventArgs e);
        public delegate void InterstitialAdDelegate(object sender, EventArgs e);
        public delegate void InterstitialAdFailedToLoadDelegate(object sender, AdFailedToLoadEventArgs e);
        public event RewardedDelegate Rewarded;
        public event RewardedAdClosedDelegate RewardedAdClosed;
        public event RewardedFailedToLoadDelegate RewardedFailedToLoad;
        public event RewardedAdLoadedDelegate RewardedAdLoaded;
        public event InterstitialAdDelegate InterstitialAdLoaded;
        public event InterstitialAdDelegate InterstitialAdClosed;
        public event InterstitialAdFailedToLoadDelegate InterstitialAdFailedToLoad;

        /// <summary>
        /// Sets the static flag and stores it as 1 or 0 under the AdsDisabled key, saving
        /// PlayerPrefs at once.
        /// </summary>
        public static void UpdateAdsDisabled(bool disabled)
        {
            AdController.AdsDisabled = disabled;
            PlayerPrefs.SetInt("AdsDisabled", disabled ? 1 : 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Wires both ad paths. The rewarded controller gets the authenticated user id, which it
        /// passes to both rewarded networks as the user id. The interstitial mediator gets
        /// AppChairMediator as its only network.
        /// </summary>
        private void Awake()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Debug.Log(SystemInfo.deviceUniqueIdentifier);
            customID = AuthenticationProtocol.GetUID();
            instance = this;
            rewarded = new RewardedVideoController(customID);
            rewarded.OnLoaded += Rewarded_OnAdLoaded;
            rewarded.OnFailedToLoad += Rewarded_OnAdFailedToLoad;
            rewarded.OnClosed += Rewarded_OnAdClosed;
            rewarded.OnRewarded += Rewarded_OnAdRewarded;
            adMediator = new AdMediator(this);
            adMediator.AdReady += AdMediator_AdReady;
            adMediator.AdClosed += AdMediator_AdClosed;
            // The second assignment wins, so the mediator runs without its WaitTime timeout.
            adMediator.AutoRotation = true;
            adMediator.AutoRotation = false;
            // Polls rewarded availability every five seconds, while ListenToUnityAdChange stays
            // true, to raise RewardedAdLoaded when Unity Ads becomes ready.
            StartCoroutine(rewarded.ListenToUnityAdChangeCoroutine());
            DontDestroyOnLoad(this);

            adMediator.AddAd(new AppChairMediator());
        }

        /// <summary>
        /// Marks the ad as no longer showing and leaves the music resume to the next Update.
        /// </summary>
        private void AdMediator_AdClosed(IMediatorAd sender, System.EventArgs e)
        {
            resumeMusic = true;
            ShowingAd = false;
            if (InterstitialAdClosed != null)
                InterstitialAdClosed.Invoke(this, EventArgs.Empty);
        }

        private void AdMediator_AdReady(object sender, EventArgs e)
        {
            if (InterstitialAdLoaded != null)
                InterstitialAdLoaded.Invoke(this, EventArgs.Empty);
        }

        private void Rewarded_OnAdRewarded(object sender, Reward e)
        {
            Debug.LogFormat("Rewarded: {0}", e.Amount);
            if (Rewarded != null)
                Rewarded.Invoke(this, e);
        }

        private void Rewarded_OnAdClosed(object sender, EventArgs e)
        {
            Debug.LogFormat("{0} Showed Rewarded", sender);
            ShowingAd = false;
            resumeMusic = true;
            if (RewardedAdClosed != null)
                RewardedAdClosed.Invoke(this, e);
        }

        private void Rewarded_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            Debug.LogFormat("Rewarded event: FailedToLoad: {0}", e.Message);
            // With AutoRetryRewarded off, the failure is only forwarded and no retry is scheduled.
            if (AutoRetryRewarded)
                rewardedFailed = true;
            if (RewardedFailedToLoad != null)
                RewardedFailedToLoad.Invoke(this, e);
        }

        private void Rewarded_OnAdLoaded(object sender, EventArgs e)
        {
            Debug.LogFormat("{0} Loaded Rewarded", sender);
            if (RewardedAdLoaded != null)
                RewardedAdLoaded.Invoke(this, e);
        }

        /// <summary>
        /// Runs each frame: it turns a rewarded failure into one delayed retry, releases ShowingAd
        /// after 120 seconds, and resumes music once a close was seen and no ad is showing.
        /// </summary>
        private void Update()
        {
            if (interstitialFailed)
            {
                interstitialFailed = false;
            }

            if (rewardedFailed)
            {
                rewardedFailed = false;
                waitAndExecute(IntervalBetweenRewardedLoadAttempt, RequestAdRewarded);
            }

            // Example: an ad started at t = 0 s with no close event is released on the first frame
            // after t = 120 s.
            if (ShowingAd)
            {
                if ((DateTime.Now - startedShow).TotalSeconds > 120)
                {
                    ShowingAd = false;
                }
            }

            // Only close handlers set resumeMusic, so the timeout alone does not resume music.
            if (resumeMusic && !ShowingAd)
            {
                resumeMusic = false;
                SoundManager.ResumeMusic();
            }
        }

        public void RequestAdInterstitial()
        {
            if (AdsDisabled)
                return;
            adMediator.Request();
        }

        /// <summary>
        /// Shows only a ready interstitial. Music is paused and the ShowingAd window starts before
        /// Show, because a network can raise its close event inside Show. Both outcomes are logged
        /// to analytics.
        /// </summary>
        public void ShowAdInterstitial()
        {
            if (AdsDisabled)
                return;
            Debug.Log(adMediator == null);
            if (adMediator.IsReady())
            {
                SoundManager.PauseMusic();
                ShowingAd = true;
                startedShow = DateTime.Now;
                adMediator.Show();
                AnalyticsSingleton.LogEvent("Show Interstitial True", "Show Interstitial True", string.Empty, 0);
            }
            else
            {
                AnalyticsSingleton.LogEvent("Show Interstitial False", "Show Interstitial False", string.Empty, 0);
            }
        }

        public void RequestAdRewarded()
        {
            Debug.Log("Request");
        }

        /// <summary>
        /// Unlike the interstitial path, this does not check AdsDisabled, and it logs nothing when
        /// no rewarded ad is ready.
        /// </summary>
        public void ShowAdRewarded()
        {
            Debug.LogFormat("Loaded Rewarded: {0}", rewarded.IsReady());
            if (rewarded.IsReady())
            {
                SoundManager.PauseMusic();
                ShowingAd = true;
                startedShow = DateTime.Now;
                rewarded.Show();
                AnalyticsSingleton.LogEvent("Show Rewarded True", "Show Rewarded True", string.Empty, 0);
            }
        }

        private void waitAndExecute(float time, Action action)
        {
            StartCoroutine(waitAndExecuteRoutine(time, action));
        }

        /// <summary>
        /// Waits the given seconds in a coroutine on this component and then calls the action once.
        /// </summary>
        private IEnumerator waitAndExecuteRoutine(float time, Action action)
        {
            yield return new WaitForSeconds(time);
            action.Invoke();
        }
    }

    /// <summary>
    /// Puts two rewarded-video networks behind one ready check and one set of events. Unity Ads is
    /// shown when its zone is ready, otherwise the AdColony V4VC zone. Each finished view raises
    /// OnClosed and then OnRewarded, with 25 for Unity Ads and the reported amount for AdColony.
    /// </summary>
    public class RewardedVideoController
    {
        private string zoneId = "rewardedVideo";
        private string adColonyID = "YOUR_ADCOLONY_APP_ID";
        private string adColonyZone = "YOUR_ADCOLONY_ZONE_ID";
        private string gameId = "YOUR_UNITY_ADS_GAME_ID";
        private ShowOptions options = new ShowOptions();

        public bool ListenToUnityAdChange = true;
        public event AdController.RewardedAdClosedDelegate OnClosed;
        public event AdController.RewardedAdLoadedDelegate OnLoaded;
        public event AdController.RewardedDelegate OnRewarded;
        public event AdController.RewardedFailedToLoadDelegate OnFailedToLoad;

        /// <summary>
        /// Initializes Unity Ads only when it is supported and not yet initialized, then configures
        /// AdColony with the same custom id and its callbacks.
        /// </summary>
        public RewardedVideoController(string customID)
        {
            if (Advertisement.isSupported && !Advertisement.isInitialized)
                Advertisement.Initialize(gameId, false);

            options = new ShowOptions();
            // Escapes colons for the Unity Ads gamer id, for example "a:b" becomes "a%3Ab".
            options.gamerSid = customID.Replace(":", "%3A");
            options.resultCallback = unityAdResult;

            AdColony.SetCustomID(customID);
            AdColony.OnAdAvailabilityChange = adColonyAvailabilityChanged;
            AdColony.OnV4VCResult = adColonyV4VCResult;
            AdColony.Configure("version:1.0,store:google", adColonyID, adColonyZone);
        }

        /// <summary>
        /// Close is raised before the reward, and an unsuccessful result gives no reward.
        /// </summary>
        private void adColonyV4VCResult(bool success, string name, int amount)
        {
            callOnClosed();
            if (success)
                callOnRewarded(amount);
        }
        private void adColonyAvailabilityChanged(bool available, string zone)
        {
            // Reports a load only for this zone and only while Unity Ads has nothing ready; Unity
            // Ads readiness is reported by the polling coroutine instead.
            if (available && zone == adColonyZone && !Advertisement.IsReady())
                callOnLoaded();
        }

        private void unityAdResult(ShowResult result)
        {
            callOnClosed();
            // Only a fully watched ad earns the fixed 25; skipped or failed results raise only
            // OnClosed.
            if (result == ShowResult.Finished)
                callOnRewarded(25);
        }

        public IEnumerator ListenToUnityAdChangeCoroutine()
        {
            while (ListenToUnityAdChange)
            {
                // Readiness is sampled before the five-second wait and Unity Ads after it, so
                // OnLoaded fires on a change from nothing ready to Unity Ads ready, not on every
                // poll. Example: not ready at t = 0 and Unity ready at t = 5 fires; ready at both
                // times fires nothing.
                bool hasAdvert = IsReady();
                yield return new WaitForSeconds(5);
                if (!hasAdvert && Advertisement.IsReady())
                {
                    callOnLoaded();
                }
            }
        }

        /// <summary>
        /// Prefers Unity Ads; when neither network is ready, nothing is shown and no event is
        /// raised.
        /// </summary>
        public void Show()
        {
            if (Advertisement.IsReady(zoneId))
            {
                Advertisement.Show(zoneId, options);
            }
            else if (AdColony.IsV4VCAvailable(adColonyZone))
            {
                AdColony.ShowV4VC(false, adColonyZone);
            }
        }

        public void Request()
        {
        }

        public bool IsReady()
        {
            return Advertisement.IsReady(zoneId) || AdColony.IsV4VCAvailable(adColonyZone);
        }

        private void callOnLoaded()
        {
            if (OnLoaded != null)
                OnLoaded.Invoke(this, EventArgs.Empty);
        }
        private void callOnClosed()
        {
            if (OnClosed != null)
                OnClosed.Invoke(this, EventArgs.Empty);
        }
        private void callOnRewarded(int amount)
        {
            if (OnRewarded != null)
                OnRewarded.Invoke(this, new Reward() { Amount = amount });
        }
        private void callOnFailedToLoad()
        {
            if (OnFailedToLoad != null)
                OnFailedToLoad.Invoke(this, new AdFailedToLoadEventArgs());
        }
    }
}
