/*
 * Holds one pending cache callback and one pending show callback for the offer driver. Each reply
 * invokes its callback once, with true only when the status is "success", and then clears it.
 */
using UnityEngine;
using System;

using Valbezo;

public class ValbezoFlurryAppCircleAndroidManager : MonoBehaviour
{
    public static FlurryAppCircleAndroid _driver;

    public static System.Action<bool> _callbackCacheOffer;
    public static System.Action<bool> _callbackShowOffer;

    public void OnCacheOffer( string status )
    {
        if ( _callbackCacheOffer != null )
        {
            bool success = ( status == "success" );
            _callbackCacheOffer( success );
            _callbackCacheOffer = null;
        }
    }

	public void OnShowOffer( string status )
    {
        if ( _callbackShowOffer != null )
        {
            bool success = ( status == "success" );
            _callbackShowOffer( success );
            _callbackShowOffer = null;
        }
    }
}
