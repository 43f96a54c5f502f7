using UnityEngine;
using System;

using Valbezo;

/// <summary>
/// Receives AmaAds replies from Java. Each callback fires at most once and is then cleared, and
/// only the exact status "success" counts as true.
/// </summary>
public class ValbezoAmaAdsAndroidManager : MonoBehaviour
{
    public static Valbezo.AmaAdsAndroid _driver;

    public static System.Action<bool> _callbackCacheInterstitial;
    public static System.Action<bool> _callbackShowInterstitial;
    public static System.Action<bool> _callbackToCheckCoins;
    public static System.Action<OfferData> _currentOfferwallCoinsReceived;

    void OnCacheInterstitial( string status )
    {
        Debug.Log("[AmaAds] OnCacheInterstitial returned: " + status);

        if ( _callbackCacheInterstitial != null )
        {
            bool success = ( status == "success" );
            _callbackCacheInterstitial( success );
            _callbackCacheInterstitial = null;
        }
    }

    void OnShowInterstitial( string status )
    {
        Debug.Log("[AmaAds] OnShowInterstitial returned: " + status);

        if ( _callbackShowInterstitial != null )
        {
            bool success = ( status == "success" );
            _callbackShowInterstitial( success );
            _callbackShowInterstitial = null;
        }
    }

    /// <summary>
    /// The message is "sdk/amount": "amaads/40" gives SDK "amaads" and 40 coins. An unparsable
    /// amount leaves 0.
    /// </summary>
    public void OnOfferwallCoinsReceived(string sSDKAndAmount)
    {
        Debug.Log("[AmaAds] OnOfferwallCoinsReceived(" + sSDKAndAmount + ")");

        int iAmount = 0;
        string[] oSplit = sSDKAndAmount.Split('/');
        string sSDK = oSplit[0];

        int.TryParse(oSplit[1], out iAmount);

        if (_currentOfferwallCoinsReceived != null)
        {
            _currentOfferwallCoinsReceived(new OfferData(iAmount, string.Empty, _driver, sSDK));
            _currentOfferwallCoinsReceived = null;
        }
        else
        {
            Debug.LogError("[AmaAds] OnOfferwallCoinsReceived: no listener");
        }
    }

    public void OnOfferwallCoinsError(string sError)
    {
        Debug.Log("[AmaAds] OnOfferwallCoinsError(" + sError + ")");

        if (_currentOfferwallCoinsReceived != null)
        {
            _currentOfferwallCoinsReceived(new OfferData(0, sError, _driver, string.Empty));
            _currentOfferwallCoinsReceived = null;
        }
    }

    /// <summary>
    /// The app is back from the offer wall: the caller of ShowOfferwall hears true once.
    /// </summary>
    void OnApplicationComeBack()
    {
        Debug.Log("[AmaAds] OnApplicationComeBack()");

        if (_callbackToCheckCoins != null)
        {
            _callbackToCheckCoins(true);
            _callbackToCheckCoins = null;
        }
    }
}
