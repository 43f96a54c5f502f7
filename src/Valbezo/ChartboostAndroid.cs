/*
 * Drives a Java interstitial plugin singleton and refuses overlapping shows. The Java lookup
 * happens only on the Android runtime. Elsewhere the plugin stays null, and show and cache
 * requests answer false at once. The persistent ValbezoChartboostAndroidManager receives the
 * replies, fires the parked callbacks and clears _isShowingInterstitial, which ShowInterstitial
 * sets when it starts a show.
 */
using UnityEngine;
using System;

namespace Valbezo
{
    public class ChartboostAndroid : ChartboostDriver
    {
        static string _gameObjectName = "ValbezoChartboostAndroidManager";

        AndroidJavaObject _chartboostPlugin;
        GameObject _gameObject;
        /// <summary>
        /// True from an accepted ShowInterstitial until the manager gets a show result or an
        /// activity-resume message. While it is set, new show requests answer false.
        /// </summary>
        public bool _isShowingInterstitial;


        public ChartboostAndroid()
        {
            // On other runtimes the Java lookup is skipped, but the manager object is still
            // created below.
            if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass activityClass = new AndroidJavaClass("com.valbezo.chartboost.ChartboostPlugin"))
                {
                    _chartboostPlugin = activityClass.CallStatic<AndroidJavaObject>("instance");
                }

                if (_chartboostPlugin == null )
                    Debug.LogError("[Chartboost] Android driver is instantiated but could not find Java class com.valbezo.chartboost.ChartboostPlugin.");
            }

            _gameObject = new GameObject(_gameObjectName);
            _gameObject.AddComponent<ValbezoChartboostAndroidManager>();

            UnityEngine.Object.DontDestroyOnLoad(_gameObject);

            // Set Driver for Android Manager.
            ValbezoChartboostAndroidManager._driver = this;
        }

        public void Initialize()
        {
            // Nothing to do, ChartboostAndroid does not need another initialize than 'InitializeAds'
        }

        public void OnBackPressed()
        {
            // This method needs to be called when the hardware back button is pressed for the chartboost backbutton/closeButton to work.

            if (_chartboostPlugin != null)
            {
                Debug.Log("[Chartboost] JNI call OnBackPressed");
                _chartboostPlugin.Call("onBackPressed");
            }
        }

        public void ShowInterstitial( string sLocation, System.Action<bool> completionAction )
        {
            if (_chartboostPlugin != null)
            {
                if (_isShowingInterstitial == true)
                {
                    // The refused request gets false immediately, and the callback of the show in
                    // progress stays pending.
                    Debug.LogWarning("[Chartboost] Already displaying an interstitial! Aborting");

                    if (completionAction != null)
                        completionAction(false);
                }
                else
                {
                    Debug.Log("[Chartboost] JNI call ShowInterstitial");

                    // Set before the Java call so a request made during it is refused. Only the
                    // accepted show's callback waits for the reply.
                    ValbezoChartboostAndroidManager._callbackShowInterstitial = completionAction;
                    _isShowingInterstitial = true;
                    _chartboostPlugin.Call("showInterstitial", sLocation);
                }
            }
            else
            {
                Debug.LogError("[Chartboost] Android driver is instantiated but could not find Java class com.valbezo.chartboost.ChartboostPlugin.");
                if (completionAction != null)
                    completionAction(false);
            }
        }

        public bool IsInterstitialCached(string sLocation)
        {
            Debug.Log("[Chartboost] IsInterstitialCached");

            if (_chartboostPlugin != null)
            {
                Debug.Log("[Chartboost] JNI call IsInterstitialCached");
                // Blocking JNI query. Returns false when the plugin is missing.
                return _chartboostPlugin.Call<bool>("isInterstitialCached", sLocation);
            }

            return false;
        }

        public void CacheInterstitial(string sLocation, System.Action<bool> completionAction)
        {
            // Stored even when the plugin is missing; in that case the caller also gets false
            // right away below.
            ValbezoChartboostAndroidManager._callbackCacheInterstitial = completionAction;
            if (_chartboostPlugin != null)
            {
                Debug.Log("[Chartboost] JNI call CacheInterstitial");
                _chartboostPlugin.Call("cacheInterstitial", sLocation);
            }
            else
            {
                Debug.LogError("[Chartboost] Android driver is instantiated but could not find Java class com.valbezo.chartboost.ChartboostPlugin.");
                if (completionAction != null)
                    completionAction(false);
            }
        }
    }
}
