/*
 * Bridges the IAdsOfferProvider calls to the Java FlurryAppCirclePlugin, supporting only cached
 * and shown offers; offer walls and coins answer at once with a failure. The constructor fetches
 * the Java singleton, creates a persistent GameObject carrying
 * ValbezoFlurryAppCircleAndroidManager, and registers itself as that manager's static driver, so
 * the instance built last is the one reported to. ShowOffer and CacheOffer leave their callbacks
 * in the manager's static fields, and the manager's messages run them.
 */
using UnityEngine;
using System;

namespace Valbezo
{
    /// <summary>
    /// Flurry AppCircle offer provider. CacheOffer and ShowOffer reach Java, and their replies
    /// arrive through ValbezoFlurryAppCircleAndroidManager. It has no offer wall and no coins.
    /// </summary>
    public class FlurryAppCircleAndroid : IAdsOfferProvider
    {
        /// <summary>
        /// The GameObject must carry this name, because replies are sent to the manager by it, just
        /// as the tests' Host.Send calls do.
        /// </summary>
        static string _gameObjectName = "ValbezoFlurryAppCircleAndroidManager";

        AndroidJavaObject _javaInstance;
        GameObject _gameObject;

        public FlurryAppCircleAndroid()
        {
            // There is no platform check here. When the class is absent, the tests show
            // _javaInstance left null and each call answering false at once.
            using (AndroidJavaClass activityClass = new AndroidJavaClass("com.valbezo.flurryappcircle.FlurryAppCirclePlugin"))
            {
                _javaInstance = activityClass.CallStatic<AndroidJavaObject>("instance");
            }

            _gameObject = new GameObject(_gameObjectName);
            _gameObject.AddComponent<ValbezoFlurryAppCircleAndroidManager>();
            // Keeps the manager across scene loads, so a reply that arrives later still finds it.
            UnityEngine.Object.DontDestroyOnLoad(_gameObject);

            // Set Driver for Android Manager.
            ValbezoFlurryAppCircleAndroidManager._driver = this;
        }

        public void OfferInitialize()
        {
            // Nothing to do, Flurry AppCircle does not need initialize
        }

        public void ShowOfferwall(System.Action<bool> completionAction)
        {
            Debug.Log("[FlurryAppCircle][ShowOfferwall] Not implemented");
            if (completionAction != null)
                completionAction(false);
        }

        public void ShowOffer(System.Action<bool> completionAction)
        {
            if (_javaInstance != null)
            {
                Debug.Log("[FlurryAppCircle] JNI call ShowOffer");
                // Stored before the Java call, so the callback is in place whenever the reply
                // comes. A second ShowOffer before the reply replaces the first callback, which is
                // then never called.
                ValbezoFlurryAppCircleAndroidManager._callbackShowOffer = completionAction;
                _javaInstance.Call("showOffer");
            }
            else if (completionAction != null)
            {
                completionAction(false);
            }
        }

        public void CacheOffer(System.Action<bool> completionAction)
        {
            if (_javaInstance != null)
            {
                Debug.Log("[FlurryAppCircle] JNI call CacheOffer");
                ValbezoFlurryAppCircleAndroidManager._callbackCacheOffer = completionAction;
                _javaInstance.Call("cacheOffer");
            }
            else if (completionAction != null)
            {
                completionAction(false);
            }
        }

        public bool IsOfferAvailable()
        {
            if (_javaInstance != null)
            {
                Debug.Log("[FlurryAppCircle] JNI call IsOfferAvailable");
                return _javaInstance.Call<bool>("isOfferAvailable");
            }

            return false;
        }

        public void CheckOfferwallCoins(System.Action<OfferData> completionAction)
        {
            Debug.Log("[FlurryAppCircle][CheckOfferwallCoins] Not implemented");
            // Answers at once with Amount 0 and a non-empty Error, so callers see no coins.
            if (completionAction != null)
                completionAction(new OfferData(0, "not implemented", this, string.Empty));
        }

        public void SpendCoins(string context, int amount)
        {
            Debug.Log("[FlurryAppCircle][SpendCoins] Not implemented");
        }

        public ERewardedAdsType GetFeatures()
        {
            return ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO;
        }
    }
}
