// Stand-in for the Amazon GameCircle Unity plugin (a sign-in and cloud-save service, not rebuilt). Its calls
// go to the Java side through the AndroidJavaObject stand-in, which prints and records them; the service
// answers with messages to the "GameCircleManager" object, which the host sends.
using System;
using UnityEngine;

public enum GameCircleConflictStrategy
{
  AUTO_RESOLVE_TO_CLOUD,
  PLAYER_SELECT
}

public static class GameCircle
{
  static void CallPlugin(string methodName, params object[] args)
  {
    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.amazon.ags.GameCirclePlugin"))
    {
      pluginClass.CallStatic<AndroidJavaObject>("instance").Call(methodName, args);
    }
  }

  /// <summary>Starts the service; GameCircleManager hears whether it is ready.</summary>
  public static void init()
  {
    if (GameObject.Find("GameCircleManager") == null)
      new GameObject("GameCircleManager").AddComponent<GameCircleManager>();
    CallPlugin("init");
  }

  public static void whisperSyncSynchronize()
  {
    CallPlugin("whisperSyncSynchronize");
  }

  public static void whisperSyncSynchronize(GameCircleConflictStrategy strategy)
  {
    CallPlugin("whisperSyncSynchronize", strategy);
  }

  public static void whisperSyncSynchronizeProgress(string description, string file, GameCircleConflictStrategy strategy)
  {
    CallPlugin("whisperSyncSynchronizeProgress", description, file, strategy);
  }
}

public class GameCircleManager : MonoBehaviour
{
  public static event Action serviceReadyEvent;
  public static event Action<string> serviceNotReadyEvent;
  public static event Action onNewGameDataEvent;

  void serviceReady(string empty)
  {
    if (serviceReadyEvent != null)
      serviceReadyEvent();
  }

  void serviceNotReady(string error)
  {
    if (serviceNotReadyEvent != null)
      serviceNotReadyEvent(error);
  }

  void onNewGameData(string empty)
  {
    if (onNewGameDataEvent != null)
      onNewGameDataEvent();
  }
}
