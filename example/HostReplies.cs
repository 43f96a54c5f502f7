// The Java plugins' replies as the host delivers them; the example and the tests both send them from here.
using UnityEngine;

static partial class Host
{
  /// <summary>A Java plugin's reply, as UnitySendMessage delivers it.</summary>
  public static void Send(string gameObject, string method, object value = null)
  {
    GameObject.Find(gameObject).SendMessage(method, value ?? "");
  }

  /// <summary>The Facebook plugin answers the last request whose call holds requestPart.</summary>
  public static void FacebookReply(string requestPart, string result, string message = "customRequestReceived")
  {
    string call = AndroidJavaObject.Calls.FindLast(c => c.Contains(requestPart) && !c.Contains("getRequestResult"));
    AndroidJavaObject.Answers["com.valbezo.facebook.FacebookPlugin.getRequestResult"] = result;
    Send("FacebookManager", message, call.Substring(call.LastIndexOf(' ') + 1).TrimEnd(')'));
  }
}
