/*
 * Lists the interfaces that the analytics, Chartboost, ChillingoOfferSDK, DistantSaveCloud and
 * TermsCOPPA facades call into, one interface per platform driver.
 */
using System;
using System.Collections.Generic;

namespace Valbezo
{
    public interface AnalyticsDriver
    {
        void LogEvent(string sEventName, Dictionary<string,string> oDict);
    }

    public interface ChartboostDriver
    {
        void Initialize();
        void OnBackPressed();
        bool IsInterstitialCached(string sLocation);
        void ShowInterstitial(string sLocation, Action<bool> completionAction);
        void CacheInterstitial(string sLocation, Action<bool> completionAction);
    }

    public interface ChillingoOfferSDKDriver
    {
        void Initialize();
        void ShowBubbles();
        void HideBubbles();
    }

    public interface DistantSaveCloudDriver
    {
        void Initialize();
        void CheckAccess();
        void GetDistantSave();
        void SendDistantSave();
    }

    public interface TermsCOPPADriver
    {
        /// <summary>
        /// Takes two callbacks: one run when the terms need to be opened, and one told whether the
        /// criteria are met.
        /// </summary>
        void InitTerms(Action NeedToOpenFct, Action<bool> OnCriteriaMetFct);
        void ShowTerms();
        string GetUrlTOS();
        string GeturlForPrivacyPolicy();
        string GeturlForEULA();
    }
}
