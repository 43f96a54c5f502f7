/*
 * Lazily created facade that routes interstitial calls to an Android driver, which exists only
 * when the platform reports the plugin as enabled. Without a driver, every call but OnBackPressed
 * logs an error, IsInterstitialCached returns false, and the show and cache callbacks are never
 * invoked. With a driver, a null location is replaced by an empty string before forwarding, so the
 * driver never receives null.
 */
using System;

namespace Valbezo
{
    public class Chartboost : IAdsInterstialProvider
    {
        static Chartboost _instance = null;
        public static Chartboost Instance {
            get {
                if (_instance == null)
                {
                    _instance = new Chartboost();
                }
                return _instance;
            }
        }

        ChartboostDriver _driver;
        public Chartboost()
        {
            if ( PlatformBridge.Instance.IsPluginEnabled("com.valbezo.chartboost") )
            {
                _driver = new ChartboostAndroid();
            }

            if (_driver == null)
            {
                UnityEngine.Debug.LogError("[Chartboost] Chartboost is DISABLED.");
            }
        }

        public void Initialize()
        {
            if (_driver != null)
                _driver.Initialize();
            else
                UnityEngine.Debug.LogError("[Chartboost] Chartboost driver not found!");
        }

        /// <summary>
        /// Silently ignored when there is no driver, unlike the other calls, which log an error.
        /// </summary>
        public void OnBackPressed()
        {
            if (_driver != null)
                _driver.OnBackPressed();
        }

        public bool IsInterstitialCached(string sLocation)
        {
            if (_driver != null)
            {
                if ( sLocation == null )
                    sLocation = string.Empty;

                return _driver.IsInterstitialCached(sLocation);
            }
            else
            { 
                UnityEngine.Debug.LogError("[Chartboost] Chartboost driver not found!");
                return false;
            }
        }

        public void ShowInterstitial( string sLocation, System.Action<bool> completionAction )
        {
            if (_driver != null)
            {
                if ( sLocation == null )
                    sLocation = string.Empty;   

                _driver.ShowInterstitial(sLocation, completionAction );
            }
            else
                UnityEngine.Debug.LogError("[Chartboost] Chartboost driver not found!");
        }

        public void CacheInterstitial(string sLocation, System.Action<bool> completionAction)
        {
            if (_driver != null)
            {
                if ( sLocation == null )
                    sLocation = string.Empty;

                _driver.CacheInterstitial(sLocation, completionAction );
            }
            else
                UnityEngine.Debug.LogError("[Chartboost] Chartboost driver not found!");
        }
    }
}
