/*
 * Receives interstitial results from the Java plugin, clears the driver's showing flag, and fires
 * each parked callback once, passing true only for the status "success".
 */
using UnityEngine;
using System;

public class ValbezoChartboostAndroidManager : MonoBehaviour
{
    public static System.Action<bool> _callbackShowInterstitial;
    public static System.Action<bool> _callbackCacheInterstitial;

    public static Valbezo.ChartboostAndroid _driver;


    /// <summary>
    /// Either this message or a show result clears the flag, so ShowInterstitial accepts a new
    /// request after it.
    /// </summary>
    void OnActivityResume(string status)
    {
        _driver._isShowingInterstitial = false;
    }

    void OnShowInterstitial( string status )
    {
        _driver._isShowingInterstitial = false;

        Debug.Log("[Ads] CharboostAndroid.OnShowInterstitial returned: " + status);

        if ( _callbackShowInterstitial != null )
        {
            bool success = ( status == "success" );
            _callbackShowInterstitial( success );
            _callbackShowInterstitial = null;
        }
    }

    void OnCacheInterstitial( string status )
    {
        Debug.Log("[Ads] CharboostAndroid.OnCacheInterstitial returned: " + status);

        if ( _callbackCacheInterstitial != null )
        {
            bool success = ( status == "success" );
            _callbackCacheInterstitial( success );
            _callbackCacheInterstitial = null;
        }
    }
}
