/*
 * Receives the Java plugin's results and passes them to the callbacks left by TapjoyAndroid,
 * clearing each pending callback after one use.
 */
using UnityEngine;

using Valbezo;

public class ValbezoTapjoyAndroidManager : MonoBehaviour
{
  public static System.Action<bool> _callbackToCheckCoins = null;
  public static System.Action<Valbezo.OfferData> _currentOfferwallCoinsReceived = null;
  public static TapjoyAndroid _driver = null;

  public void OnOfferwallCoinsReceived(string sSDKAndAmount)
  {
    Debug.Log("OnOfferwallCoinsReceived(" + sSDKAndAmount + ")");

    int iAmount = 0;

    // Expects "sdk/amount": "abc/25" gives sSDK "abc" and iAmount 25, and a non-numeric amount
    // leaves iAmount at 0.
    string[] oSplit = sSDKAndAmount.Split('/');
    string sSDK = oSplit[0];

    int.TryParse(oSplit[1], out iAmount);

    if (_currentOfferwallCoinsReceived != null)
    {
      _currentOfferwallCoinsReceived(new OfferData(iAmount, string.Empty, _driver, sSDK));
      _currentOfferwallCoinsReceived = null;
    }
    else
      Debug.LogError("OnOfferwallCoinsReceived: no listener");
  }
  public void OnOfferwallCoinsError(string sError)
  {
    Debug.Log("OnOfferwallCoinsError(" + sError + ")");

    if (_currentOfferwallCoinsReceived != null)
    {
      // Errors report an amount of 0 along with the message and an empty SDK name.
      _currentOfferwallCoinsReceived(new OfferData(0, sError, _driver, string.Empty));
      _currentOfferwallCoinsReceived = null;
    }
  }

  private void OnApplicationPause(bool bPause)
  {
    // Runs when the app resumes; the offerwall callback receives true whatever happened in the
    // wall.
    if (!bPause)
    {
      if (_callbackToCheckCoins != null)
      {
        _callbackToCheckCoins(true);
        _callbackToCheckCoins = null;
      }
    }
  }
}
