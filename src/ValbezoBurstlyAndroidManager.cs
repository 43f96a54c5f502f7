using UnityEngine;
using System;

using Valbezo;

public class ValbezoBurstlyAndroidManager : MonoBehaviour
{
    public static System.Action<bool> _callbackToCheckCoins;

    public static System.Action<OfferData> _currentOfferwallCoinsReceived;

    public static Valbezo.BurstlyAndroid _driver;

    /// <summary>
    /// Only the second '/' segment is used. For example "burstly/120/5" gives 120. The message
    /// needs at least one '/', because oSplit[1] is read without a length check.
    /// </summary>
    public void OnOfferwallCoinsReceived(string sSDKAndAmount)
    {
        Debug.Log("OnOfferwallCoinsReceived(" + sSDKAndAmount + ")");

        int iAmount = 0;
        string[] oSplit = sSDKAndAmount.Split('/');
        string sSDK = oSplit[0];

        //Has not been independent SDK Offerwall Bonuses, so send us the real 
        //total of points in the Offer Wall until a new call is implemented 
        //for obtaining the real total points used as a logical result of 
        //every offer.
        int.TryParse(oSplit[1], out iAmount);



        // Cleared after one use, so duplicate messages only log "no listener".
        if (_currentOfferwallCoinsReceived != null)
        {
            _currentOfferwallCoinsReceived(new OfferData(iAmount, string.Empty, _driver, sSDK));
            _currentOfferwallCoinsReceived = null;
        }
        else
        {
            Debug.LogError("OnOfferwallCoinsReceived: no listener");
        }
    }

    public void OnOfferwallCoinsError(string sError)
    {
        Debug.Log("OnOfferwallCoinsError(" + sError + ")");

        //Process obtainded from Burstly, for when an Error is obtained, for example points = 0; 
        //to update the amount of points by show default message about network when the 
        //offerWall is closed and return to the real total amount, in 
        //OfferwallProcessOnCollect().
        if (_currentOfferwallCoinsReceived != null)
        {
            // Errors reach the same listener as zero coins, with the error text and an empty SDK
            // name. With no listener, the error is dropped silently.
            _currentOfferwallCoinsReceived(new OfferData(0, sError, _driver, string.Empty));
            _currentOfferwallCoinsReceived = null;
        }
    }

    /// <summary>
    /// Always reports true and fires only once per registration. Coin amounts arrive separately
    /// through OnOfferwallCoinsReceived.
    /// </summary>
    void OnApplicationComeBack()
    {
        Debug.Log("ValbezoBurstlyAndroidManager.OnApplicationComeBack()");

        if (_callbackToCheckCoins != null)
        {
            _callbackToCheckCoins(true);
            _callbackToCheckCoins = null;
        }
    }
}
