/*
 * Wraps a Java ads plugin singleton behind the interstitial, banner and offer provider interfaces.
 * The constructor looks up the Java instance, creates a GameObject carrying
 * ValbezoAmaAdsAndroidManager that survives scene loads, and registers itself as that manager's
 * driver. A call that expects an asynchronous answer first parks its callback in a static field of
 * the manager and then invokes the Java method, and the manager fires that callback later. Banner
 * height queries return the Java value directly. Any method that needs Java does nothing, or
 * returns zero, when the instance lookup gave null.
 */
using UnityEngine;
using System;

namespace Valbezo
{
    /// <summary>
    /// Android bridge to the AdsPlugin Java singleton. Results come back through static callbacks
    /// on ValbezoAmaAdsAndroidManager, so only one callback per kind can be pending at a time.
    /// </summary>
    public class AmaAdsAndroid : IAdsInterstialProvider, IAdsBannerProvider, IAdsOfferProvider
    {
        //Interstitial methods
        //-------------------------
        static string _gameObjectName = "ValbezoAmaAdsAndroidManager";

        /// <summary>
        /// Java singleton returned by the plugin's static instance method. Every JNI call goes
        /// through it and is skipped while it is null.
        /// </summary>
        AndroidJavaObject _javaInstance;
        GameObject _gameObject;

        public AmaAdsAndroid()
        {
            using (AndroidJavaClass activityClass = new AndroidJavaClass("com.valbezo.ads.AdsPlugin"))
            {
                _javaInstance = activityClass.CallStatic<AndroidJavaObject>("instance");
            }

            _gameObject = new GameObject(_gameObjectName);
            _gameObject.AddComponent<ValbezoAmaAdsAndroidManager>();
            // Keeps the manager object alive across scene loads, so it is still present when
            // replies arrive after a scene change.
            UnityEngine.Object.DontDestroyOnLoad(_gameObject);

            // Set Driver for Android Manager.

            ValbezoAmaAdsAndroidManager._driver = this;
        }

        public void CacheInterstitial(string sLocation, System.Action<bool> completionAction)
        {
            if (_javaInstance != null)
            {
                // The callback is stored before the Java call. A later CacheInterstitial replaces
                // it, so an earlier callback that has had no answer is dropped without being
                // called. With no Java instance the callback is never invoked.
                ValbezoAmaAdsAndroidManager._callbackCacheInterstitial = completionAction;

                Debug.Log("[AmaAds] JNI call CacheInterstitial");
                _javaInstance.Call("cacheInterstitial", sLocation);
            }
        }

        /// <summary>
        /// Answers true for every location, whether or not CacheInterstitial ran or succeeded.
        /// </summary>
        public bool IsInterstitialCached(string sLocation)
        {
            // AmaAds never cached, is it possible to tell if it is active ?
            return true;
        }

        public void ShowInterstitial(string sLocation, System.Action<bool> completionAction)
        {
            if (_javaInstance != null)
            {
                ValbezoAmaAdsAndroidManager._callbackShowInterstitial = completionAction;

                Debug.Log("[AmaAds] JNI call ShowInterstitial");

                _javaInstance.Call("showInterstitial", sLocation);
            }
        }

        // Banner methods
        //-------------------------

        public void ShowBanner ( string sLocation )
        {
            if (_javaInstance != null)
            {
                Debug.Log("[AmaAds] JNI call ShowBanner");

                _javaInstance.Call("showBanner", sLocation);
            }
        }

        public void HideBanner()
        {
            if (_javaInstance != null)
            {
                Debug.Log("[AmaAds] JNI call HideBanner");

                _javaInstance.Call("hideBanner");
            }
        }

        // Offer methods
        //-------------------------

        public void OfferInitialize()
        {
            // Nothing to do, AmaAds does not need another initialize than 'InitializeAds'
        }


        // Banner Height

        public int GetBannerAdsHeightInPixels()
        {
            if (_javaInstance != null)
            {
                Debug.Log("[AmaAds] JNI call GetBannerAdsHeightInPixels");
                return _javaInstance.Call<int>("getBannerAdsHeightInPixels");
            }

            // Zero when the Java instance is missing.
            return 0;
        }

        public float GetBannerAdsHeightInRatio()
        {
            if (_javaInstance != null)
            {
                Debug.Log("[AmaAds] JNI call GetBannerAdsHeightInRatio");
                return _javaInstance.Call<float>("getBannerAdsHeightInRatio");
            }

            return 0.0f;
        }

        public void ShowOfferwall(System.Action<bool> completionAction)
        {
            if (_javaInstance != null)
            {
                Debug.Log("[AmaAds] JNI call ShowOfferwall");
                // The bool callback is stored in the manager's coin-check slot. ShowOffer reuses
                // this path, so both share one pending callback.
                ValbezoAmaAdsAndroidManager._callbackToCheckCoins = completionAction;
                _javaInstance.Call("showOfferwall");
            }
        }

        public void ShowOffer(System.Action<bool> completionAction)
        {
            ShowOfferwall(completionAction);
        }

        public void CheckOfferwallCoins(System.Action<OfferData> completionAction)
        {
            if (_javaInstance != null)
            {
                Debug.Log("[AmaAds] JNI call CheckOfferwallCoins");
                // Receives an OfferData that the manager builds from the Java reply. It is
                // replaced if another check starts first.
                ValbezoAmaAdsAndroidManager._currentOfferwallCoinsReceived = completionAction;
                _javaInstance.Call("checkOfferwallCoins");
            }
        }

        public void SpendCoins(string context, int amount)
        {
            if (_javaInstance != null)
            {
                Debug.Log("[AmaAds] JNI call SpendCoins");
                // Both values travel as one slash-joined string. For example, context "shop" and
                // amount 25 become "shop/25".
                _javaInstance.Call("spendCoins", context + "/" + amount);
            }
        }

        public bool IsOfferAvailable()
        {
            // Nothing to do, AmaAds is always available
            return true;
        }

        /// <summary>
        /// Reports success at once on the caller's thread. A null callback is allowed.
        /// </summary>
        public void CacheOffer(System.Action<bool> completionAction)
        {
            // nothing to do, AmaAds does not need caching
            if (completionAction != null)
                completionAction(true);
        }

        public ERewardedAdsType GetFeatures()
        {
            return ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
        }
    }
}
