/*
 * Android offer-wall provider that forwards calls to a Java plugin object through JNI. The
 * constructor fetches the plugin instance, creates a GameObject that persists across scene loads
 * with a ValbezoTapjoyAndroidManager, and registers itself as that manager's driver. Completion
 * callbacks are parked in the manager's static fields and invoked from there. Every JNI call is
 * skipped when the Java instance is null, and in that case the callback is neither stored nor
 * called.
 */
using System;
using UnityEngine;

namespace Valbezo
{
  public class TapjoyAndroid : IAdsOfferProvider
  {
    private AndroidJavaObject _javaInstance;
    private static string _gameObjectName = "ValbezoTapjoyAndroidManager";
    private GameObject _gameObject;

    public TapjoyAndroid()
    {
      using (AndroidJavaClass jc = new AndroidJavaClass("com.valbezo.tapjoy.TapjoyPlugin"))
      {
        _javaInstance = jc.CallStatic<AndroidJavaObject>("instance");
      }

      _gameObject = new GameObject(_gameObjectName);
      _gameObject.AddComponent<ValbezoTapjoyAndroidManager>();
      GameObject.DontDestroyOnLoad(_gameObject);

      ValbezoTapjoyAndroidManager._driver = this;
    }

    public void OfferInitialize()
    {
    }

    public void ShowOfferwall(System.Action<Boolean> completionAction)
    {
      if (_javaInstance != null)
      {
        Debug.Log("[Tapjoy] JNI call ShowOfferwall");
        // Overwrites any earlier pending callback; the manager calls it with true when the app
        // next resumes.
        ValbezoTapjoyAndroidManager._callbackToCheckCoins = completionAction;
        _javaInstance.Call("showOfferwall");
      }
    }

    public void ShowOffer(System.Action<Boolean> completionAction)
    {
      ShowOfferwall(completionAction);
    }

    public void CheckOfferwallCoins(System.Action<OfferData> completionAction)
    {
      if (_javaInstance != null)
      {
        Debug.Log("[Tapjoy] JNI call CheckOfferwallCoins");
        ValbezoTapjoyAndroidManager._currentOfferwallCoinsReceived = completionAction;
        _javaInstance.Call("checkOfferwallCoins");
      }
    }

    public void SpendCoins(string context, int amount)
    {
      if (_javaInstance != null)
      {
        Debug.Log("[Tapjoy] JNI call SpendCoins");
        // Sent as a single "context/amount" string, for example "shop/50".
        _javaInstance.Call("spendCoins", context + "/" + amount);
      }
    }

    public Boolean IsOfferAvailable()
    {
      if (_javaInstance != null)
      {
        Debug.Log("[Tapjoy] JNI call IsOfferAvailable");
        return _javaInstance.Call<Boolean>("isOfferAvailable");
      }

      return false;
    }

    public void CacheOffer(System.Action<bool> completionAction)
    {
      // Reports success immediately without calling the plugin.
      if (completionAction != null)
        completionAction(true);
    }

    public ERewardedAdsType GetFeatures()
    {
      return ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
    }
  }
}
