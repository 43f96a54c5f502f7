/*
 * Bridges a Java offer plugin that shows offers and grants rewards. The constructor sets up a
 * persistent ValbezoBrandBoostAndroidManager object and registers itself as that manager's driver.
 * ShowAndCheckOffer parks a string callback on the manager, which hands it the item string from
 * the offer-ended reply. The manager applies rewards directly to the stored currency and sets the
 * static rewardSuccessful flag. The static banner toggle needs no instance, because it fetches the
 * Java singleton on each call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Valbezo
{
    /// <summary>
    /// BrandBoost offer bridge. Offer results and rewards come back through
    /// ValbezoBrandBoostAndroidManager.
    /// </summary>
    public class BrandBoostAndroid
    {
        static string _gameObjectName = "ValbezoBrandBoostAndroidManager";

        AndroidJavaObject _javaInstance;
        GameObject _gameObject;

        /// <summary>
        /// Set to true by the manager when a reward is stored. The code here only ever sets it to
        /// true.
        /// </summary>
        public static bool rewardSuccessful = false;

        public List<string> _rewards = new List<string>();

        public BrandBoostAndroid()
        {
            using (AndroidJavaClass activityClass = new AndroidJavaClass("com.valbezo.brandboost.BrandBoostPlugin"))
            {
                _javaInstance = activityClass.CallStatic<AndroidJavaObject>("instance");
            }

            _gameObject = new GameObject(_gameObjectName);
            _gameObject.AddComponent<ValbezoBrandBoostAndroidManager>();
            UnityEngine.Object.DontDestroyOnLoad(_gameObject);

            // Set Driver for Android Manager.
            ValbezoBrandBoostAndroidManager._driver = this;
        }

        // Banner methods
        //-------------------------
        public static void ShowBrandBoostBanner( bool show )
        {
            // Does nothing unless the platform reports the plugin as enabled.
            if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.brandboost"))
            {
                AndroidJavaObject _bbOfferwall;
                using (AndroidJavaClass activityClass = new AndroidJavaClass("com.valbezo.brandboost.BrandBoostPlugin"))
                {
                    // The singleton is looked up again on every call instead of using an instance
                    // field, so this works before any BrandBoostAndroid exists.
                    _bbOfferwall = activityClass.CallStatic<AndroidJavaObject>("instance");
                }

                Debug.Log("ShowBrandBoostBanner !!!!!!!!!");

                if (show)
                {
                    _bbOfferwall.Call("showBanner");
                }
                else
                {
                    _bbOfferwall.Call("hideBanner");
                }
            }
            
        }

        public void ShowAndCheckOffer( System.Action<String> completionActionOnOfferEnded )
        {
            if (_javaInstance != null)
            {
                Debug.Log("[BrandBoost] JNI call ShowOffer");

                // Replaced by any later call. Without a Java instance nothing is stored and the
                // callback never runs.
                ValbezoBrandBoostAndroidManager._callbackOfferEnded = completionActionOnOfferEnded;

                _javaInstance.Call("showOffer");
            }

        }


        public bool IsOfferAvailable()
        {
            if (_javaInstance != null)
            {
                Debug.Log("[BrandBoost] JNI call IsOfferAvailable");
                return _javaInstance.Call<bool>("isOfferAvailable");
            }

            return false;
        }

    }
}
