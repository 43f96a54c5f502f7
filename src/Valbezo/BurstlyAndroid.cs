/*
 * Adapts a Java offer-wall plugin singleton to IAdsOfferProvider, with
 * ValbezoBurstlyAndroidManager delivering the results. ShowOfferwall and ShowOffer both park their
 * callback in the manager's _callbackToCheckCoins, which the manager fires with true when its
 * come-back message arrives. CheckOfferwallCoins parks an OfferData callback. The manager fills it
 * from the second slash-separated segment of the reply, or with zero and the error text on
 * failure. Availability and caching are answered locally as true.
 */
using UnityEngine;
using System;

namespace Valbezo
{
	/// <summary>
	/// Burstly offer-wall provider. Replies come back through static callbacks on
	/// ValbezoBurstlyAndroidManager.
	/// </summary>
	public class BurstlyAndroid : IAdsOfferProvider
	{
		static readonly string _gameObjectName = "ValbezoBurstlyAndroidManager";

		AndroidJavaObject _javaInstance;
		GameObject _gameObject;

		public BurstlyAndroid()
		{
			_gameObject = new GameObject(_gameObjectName);

			using (AndroidJavaClass activityClass = new AndroidJavaClass("com.valbezo.burstly.BurstlyPlugin"))
			{
				_javaInstance = activityClass.CallStatic<AndroidJavaObject>("instance");
			}

			_gameObject.AddComponent<ValbezoBurstlyAndroidManager>();

			GameObject.DontDestroyOnLoad(_gameObject);

			// Set Driver for Android Manager.
			ValbezoBurstlyAndroidManager._driver = this;
		}

		public void OfferInitialize()
		{
			// Nothing to do, Burstly does not need another initialize than 'InitializeAds'
		}
		
		public bool IsOfferAvailable()
		{
			// Nothing to do, Burstly is always available
			return true;
		}
		
		public void CacheOffer(System.Action<bool> completionAction)
		{
			// nothing to do here yet
			if ( completionAction != null )
				completionAction(true);
		}

		public ERewardedAdsType GetFeatures()
		{
			return ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
		}

		public void ShowOfferwall(System.Action<bool> completionAction)
		{
			if (_javaInstance != null)
			{
				Debug.Log("[Burstly] JNI call ShowOfferwall");
				ValbezoBurstlyAndroidManager._callbackToCheckCoins = completionAction;
				_javaInstance.Call("showOfferwall");
			}
		}

		public void ShowOffer(System.Action<bool> completionAction)
		{
			if (_javaInstance != null)
			{
				Debug.Log("[Burstly] JNI call ShowOffer");
				// This shares a slot with ShowOfferwall, so starting one while the other is
				// pending drops the earlier callback.
				ValbezoBurstlyAndroidManager._callbackToCheckCoins = completionAction;
				_javaInstance.Call("showOffer");
			}
		}

		public void CheckOfferwallCoins(System.Action<OfferData> completionAction)
		{
			if (_javaInstance != null)
			{
				Debug.Log("[Burstly] JNI call CheckOfferwallCoins");
				ValbezoBurstlyAndroidManager._currentOfferwallCoinsReceived = completionAction;
				// The manager reads only the segment after the first slash as the coin total, for
				// example "sdk/40" gives 40.
				_javaInstance.Call("checkOfferwallCoins");
			}
		}
		
		public void SpendCoins(string context, int amount)
		{
			if (_javaInstance != null)
			{
				Debug.Log("[Burstly] JNI call SpendCoins");
				_javaInstance.Call("spendCoins", context + "/" + amount);
			}
		}
	}
}
