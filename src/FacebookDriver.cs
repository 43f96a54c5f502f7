/*
 * Declares what a platform Facebook driver must answer, implemented on Android by FacebookAndroid,
 * plus an attribute that lists the read and publish permissions a method needs. Graph and
 * permission requests carry a requestId, and their result is fetched later through
 * GetRequestResult.
 */
using System;
using System.Collections.Generic;

public interface FacebookDriver
{
    void Initialize();
    bool IsSessionValid();
    string GetAccessToken();
    int GetExpirationDate();
    void Login();
    void Logout();
    void GraphRequest(string graphPath, string httpMethod, Dictionary<string, object> parameters, int requestId);
    void ShowDialog(string dialogType, Dictionary<string, object> parameters);
    string GetRequestResult(int requestId);
    void RequestNewReadPermissions(string[] permissions, int requestId);
    void RequestNewPublishPermissions(string[] permissions, int requestId);
}

/// <summary>
/// The permissions that a Facebook method needs before it runs.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class FacebookPermissions : Attribute
{
    public string[] requiredReadPermissions;
    public string[] requiredPublishPermissions;
}
