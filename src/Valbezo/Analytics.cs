/*
 * Lazily created singleton that forwards analytics events to a driver chosen once, at
 * construction. An Android driver is created only when the platform reports the analytics plugin
 * as enabled; otherwise LogEvent drops every event without logging.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Valbezo
{
    public class Analytics
    {
        static Analytics _instance = null;
        public static Analytics instance
        {
            get {
                if (_instance == null)
                {
                    _instance = new Analytics();
                }
                return _instance;
            }
        }

        AnalyticsDriver _driver;
        private Analytics()
        {
            if ( PlatformBridge.Instance.IsPluginEnabled("com.valbezo.flurry") )
            {
                _driver = new AnalyticsDriverFlurryAndroid();
            }
        }

        public void LogEvent(string sEventName, Dictionary<string,string> oDict)
        {
            if ( _driver != null )
            {
                _driver.LogEvent( sEventName, oDict );
            }
        }
    }
}
