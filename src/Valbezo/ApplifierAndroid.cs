/*
 * Adapts a Java offer plugin singleton to IAdsOfferProvider, with ValbezoApplifierAndroidManager
 * receiving the asynchronous answers. Only CheckOfferwallCoins and ShowOffer wait for Java, and
 * each parks its callback in a static manager field before the call. When the Java instance is
 * missing, those two answer at once with a failure value, so the caller still gets a reply.
 * Availability is queried synchronously and caching is reported as done immediately. ShowOfferwall
 * answers false without reaching Java.
 */
using UnityEngine;
using System;

namespace Valbezo
{
    /// <summary>
    /// Applifier offer provider. Only ShowOffer and CheckOfferwallCoins reach Java, and replies
    /// arrive through ValbezoApplifierAndroidManager.
    /// </summary>
    public class ApplifierAndroid : IAdsOfferProvider
    {
        static string _gameObjectName = "ValbezoApplifierAndroidManager";

        AndroidJavaObject _javaInstance;
        GameObject _gameObject;


        public ApplifierAndroid()
        {
            using (AndroidJavaClass activityClass = new AndroidJavaClass("com.valbezo.applifier.ApplifierPlugin"))
            {
                _javaInstance = activityClass.CallStatic<AndroidJavaObject>("instance");
            }

            _gameObject = new GameObject(_gameObjectName);
            _gameObject.AddComponent<ValbezoApplifierAndroidManager>();
            UnityEngine.Object.DontDestroyOnLoad(_gameObject);

            // Set Driver for Android Manager.

            ValbezoApplifierAndroidManager._driver = this;

            // The body is empty, so this call adds nothing beyond the lookup and the manager
            // setup.
            OfferInitialize();
        }

        public void OfferInitialize()
        {
            // Nothing to do, Applifier does not need initialize
        }

        public void ShowOfferwall(System.Action<bool> completionAction)
        {
            Debug.Log("[Applifier][ShowOfferwall] Not implemented");
            if (completionAction != null)
            {
                completionAction(false);
            }
        }

        public void CheckOfferwallCoins(System.Action<OfferData> completionAction)
        {
            Debug.Log("[Applifier][CheckOfferwallCoins]");
            if (_javaInstance != null)
            {
                Debug.Log("[Applifier] JNI call CheckOfferwallCoins");
                // The manager sums every numeric segment after the first in the reply, passes the
                // total here once, and then clears this slot.
                ValbezoApplifierAndroidManager._currentOfferwallCoinsReceived = completionAction;
                _javaInstance.Call("checkOfferwallCoins");
            }
            else
            {
                if (completionAction != null)
                {
                    // Zero coins with a "not initialized" message and an empty SDK name signal
                    // that no Java instance was found.
                    completionAction(new OfferData(0, "not initialized", this, string.Empty));
                }
            }
        }
        
        public void ShowOffer(System.Action<bool> completionAction)
        {
            Debug.Log("[Applifier][ShowOffer]");
            if (_javaInstance != null)
            {
                Debug.Log("[Applifier] JNI call ShowOffer");
                ValbezoApplifierAndroidManager._callbackShowOffer = completionAction;
                _javaInstance.Call("showOffer");
            }
            else
            {
                if (completionAction != null)
                {
                    completionAction(false);
                }
            }
        }

        public bool IsOfferAvailable()
        {
            if (_javaInstance != null)
            {
                Debug.Log("[Applifier] JNI call IsOfferAvailable");
                // Blocking JNI query. Returns false when the Java instance is missing.
                return _javaInstance.Call<bool>("isOfferAvailable");
            }

            return false;
        }

        public void CacheOffer(System.Action<bool> completionAction)
        {
            Debug.LogWarning("[Applifier][CacheOffer] Not needed yet");
            if (completionAction != null)
                completionAction(true);
        }

        public ERewardedAdsType GetFeatures()
        {
            // Declares video offers, unlike the wall type that AmaAdsAndroid and BurstlyAndroid
            // report.
            return ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO;
        }

        public void SpendCoins(string context, int amount)
        {
            Debug.LogWarning("[Applifier][SpendCoins]");
            if (_javaInstance != null)
            {
                Debug.Log("[Applifier] JNI call SpendCoins");
                // Sent as one slash-joined string, for example "bonus/10".
                _javaInstance.Call("spendCoins", context + "/" + amount);
            }
        }

    }
}
