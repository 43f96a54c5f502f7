/*
 * Receives string replies from the Java offer plugin and turns each into a one-shot callback call:
 * a parked callback is invoked once and then cleared.
 */
using UnityEngine;
using System;

using Valbezo;

public class ValbezoApplifierAndroidManager : MonoBehaviour
{
    public static ApplifierAndroid _driver;

    public static System.Action<bool> _callbackShowOffer;
    public static System.Action<OfferData> _currentOfferwallCoinsReceived;

    public void OnOfferwallCoinsReceived(string sSDKAndAmount)
    {
        Debug.Log("[ValbezoApplifierAndroidManager] OnOfferwallCoinsReceived(" + sSDKAndAmount + ")");

        int iAmount = 0;
        string[] oSplit = sSDKAndAmount.Split('/');
        string sSDK = oSplit[0];

        // Segments after the first are summed, with non-numbers counting as zero. "sdk/10/5/x"
        // gives SDK "sdk" and 15 coins, and a reply with no slash gives 0.
        for(int i=1; i< oSplit.Length;i++)
        {
            int _amount = 0;
            int.TryParse(oSplit[i], out _amount);

            iAmount += _amount;

        }

        if (_currentOfferwallCoinsReceived != null)
        {
            _currentOfferwallCoinsReceived(new OfferData(iAmount, string.Empty, _driver, sSDK));
            _currentOfferwallCoinsReceived = null;
        }
        else
        {
            Debug.LogError("[ValbezoApplifierAndroidManager] OnOfferwallCoinsReceived: no listener");
        }
    }

    public void OnShowOffer( string status )
    {
        if ( _callbackShowOffer != null )
        {
            // Only the exact text "success" counts as true.
            bool success = ( status == "success" );
            _callbackShowOffer( success );
            _callbackShowOffer = null;
        }
    }
}
