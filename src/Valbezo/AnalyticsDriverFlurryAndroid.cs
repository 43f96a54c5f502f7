/*
 * Forwards an event name and string parameters to a Java analytics plugin singleton, flattening
 * the dictionary into a single string for the JNI call.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Valbezo
{
    public class AnalyticsDriverFlurryAndroid : AnalyticsDriver
    {
        AndroidJavaObject _flurryPlugin;

        public AnalyticsDriverFlurryAndroid()
        {
            using (AndroidJavaClass activityClass = new AndroidJavaClass("com.valbezo.flurry.FlurryPlugin"))
            {
                _flurryPlugin = activityClass.CallStatic<AndroidJavaObject>("instance");
            }
        }

        public void LogEvent(string sEventName, Dictionary<string,string> oDict)
        {
            if(_flurryPlugin != null)
            {
                string sParams = string.Empty;

                if ( oDict != null )
                {
                    // Each pair becomes key;value| so {level:3, mode:easy} yields
                    // "level;3|mode;easy|", with a trailing bar. Pair order follows dictionary
                    // enumeration, and a null dictionary sends an empty string.
                    foreach (KeyValuePair<string, string> oItem in oDict)
                    {
                        sParams += oItem.Key;
                        sParams += ";";
                        sParams += oItem.Value;
                        sParams += "|";
                    }
                }

                // A null or empty name is refused with an error log, and no Java call is made.
                if ( sEventName != null && sEventName.Length > 0 )
                {
                    Debug.Log("[Flurry] JNI call LogEvent");
                    _flurryPlugin.Call("logEvent", sEventName, sParams );
                }
                else
                {
                    Debug.LogError("[AnalyticsFlurry] LogEvent: Calling with no eventName!");
                }
            }
        }
    }
}
