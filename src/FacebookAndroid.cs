/*
 * Forwards every FacebookDriver call to the Java FacebookPlugin singleton, or answers a fixed
 * default when that plugin is absent. The Java object is looked up once, in the constructor, and
 * only on Android. Elsewhere, or when the lookup returns null, it stays null: IsSessionValid then
 * gives false, GetAccessToken an empty string, GetExpirationDate 0 and GetRequestResult null, and
 * the other methods do nothing. The requestId passed with a graph or permission request is the
 * number later given to GetRequestResult to fetch that request's answer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Facebook driver for Android. Graph and dialog parameters go to Java as JSON text, and each
/// request's result comes back through FacebookManager's messages, then GetRequestResult.
/// </summary>
public class FacebookAndroid : FacebookDriver
{
    AndroidJavaObject _facebookPlugin;

    public FacebookAndroid()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass activityClass = new AndroidJavaClass("com.valbezo.facebook.FacebookPlugin"))
            {
                _facebookPlugin = activityClass.CallStatic<AndroidJavaObject>("instance");
            }

            // Reached only on Android. The error is logged, and every method then takes its
            // default branch.
            if (_facebookPlugin == null)
                Debug.LogError("[Facebook] Android driver is instantiated but could not find Java class com.valbezo.facebook.FacebookPlugin.");
        }
    }

    public void Initialize()
    {
        if (_facebookPlugin != null)
            _facebookPlugin.Call("initialize");
    }

    public bool IsSessionValid()
    {
        return _facebookPlugin != null && _facebookPlugin.Call<bool>("isSessionValid");
    }

    public string GetAccessToken()
    {
        return _facebookPlugin != null ? _facebookPlugin.Call<string>("getAccessToken") : string.Empty;
    }

    public int GetExpirationDate()
    {
        return _facebookPlugin != null ? _facebookPlugin.Call<int>("getExpirationDate") : 0;
    }

    public void Login()
    {
        if (_facebookPlugin != null)
            _facebookPlugin.Call("login");
    }

    public void Logout()
    {
        if (_facebookPlugin != null)
            _facebookPlugin.Call("logout");
    }

    /// <summary>
    /// Parameters cross to Java as one JSON string, so their values must be types Json.Serialize
    /// can write.
    /// </summary>
    public void GraphRequest(string graphPath, string httpMethod, Dictionary<string, object> parameters, int requestId)
    {
        if (_facebookPlugin != null)
            _facebookPlugin.Call("graphRequest", graphPath, httpMethod, Json.Serialize(parameters), requestId);
    }

    /// <summary>
    /// A null parameters dictionary reaches Java as the text null, as the dialog tests show.
    /// </summary>
    public void ShowDialog(string dialogType, Dictionary<string, object> parameters)
    {
        if (_facebookPlugin != null)
            _facebookPlugin.Call("showDialog", dialogType, Json.Serialize(parameters));
    }

    public string GetRequestResult(int requestId)
    {
        return _facebookPlugin != null ? _facebookPlugin.Call<string>("getRequestResult", requestId) : null;
    }

    public void RequestNewReadPermissions(string[] permissions, int requestId)
    {
        // The string array goes to Java as it is, with no JSON step, unlike the graph parameters.
        if (_facebookPlugin != null)
            _facebookPlugin.Call("requestNewReadPermissions", permissions, requestId);
    }

    public void RequestNewPublishPermissions(string[] permissions, int requestId)
    {
        if (_facebookPlugin != null)
            _facebookPlugin.Call("requestNewPublishPermissions", permissions, requestId);
    }
}
