using UnityEngine;
using System;

/// <summary>
/// Receives the Facebook Java plugin's messages and raises them as static events. A request id
/// arrives as text.
/// </summary>
public class FacebookManager : MonoBehaviour
{
    public static event Action preLoginSucceededEvent;
    public static event Action<int> customRequestReceivedEvent;
    public static event Action<int> customRequestFailedEvent;

    public void preLoginSucceeded(string empty)
    {
        if (preLoginSucceededEvent != null)
            preLoginSucceededEvent();
    }

    public void customRequestReceived(string requestId)
    {
        if (customRequestReceivedEvent != null)
            customRequestReceivedEvent(int.Parse(requestId));
    }

    public void customRequestFailed(string requestId)
    {
        if (customRequestFailedEvent != null)
            customRequestFailedEvent(int.Parse(requestId));
    }
}
