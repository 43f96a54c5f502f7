/*
 * Receives offer-ended and reward messages from the Java plugin. Each reward is added to a stored
 * currency value, which is saved at once.
 */
using UnityEngine;
using System;

using Valbezo;
using Valbezo.Game;

public class ValbezoBrandBoostAndroidManager : MonoBehaviour
{
    public static BrandBoostAndroid _driver;

    public static System.Action<String> _callbackOfferEnded;


    /// <summary>
    /// Storage key for the currency balance. It must be set before a reward arrives, because
    /// ReceiveReward reads and writes under whatever key it holds.
    /// </summary>
    public static String moneyName = String.Empty;

    public void OnOfferEnded( String item )
    {
        Debug.Log("OnShowOffer(" + item + ")");

        if (_callbackOfferEnded != null)
        {
            _callbackOfferEnded(item);
            _callbackOfferEnded = null;
        }
    }

    public void ReceiveReward (String amount)
    {
        Debug.Log("reward received  = " + amount);

        int money = 0;
        UserSettings.Instance.GetStoredValue(EEnvDict.Shop, moneyName, out money);
        Debug.Log("money loaded  = " + money);
        // A stored 120 plus an amount of "30" gives 150, which is written back and synchronized.
        money += System.Convert.ToInt32(amount);

        BrandBoostAndroid.rewardSuccessful = true;

        Debug.Log("money received  = " + money);
        Debug.Log("moneyName  = " + moneyName);

        UserSettings.Instance.SetStoredValue(EEnvDict.Shop, moneyName, money);
        UserSettings.Instance.Synchronize();
    }

}
