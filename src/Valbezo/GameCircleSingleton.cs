/*
 * Wraps GameCircle start-up in a lazily built singleton whose constructor subscribes once to
 * GameCircleManager's ready and not-ready events. Initialize stores the callback and calls
 * GameCircle.init. Whichever event fires first answers that callback with Success or Failed.
 */
using UnityEngine;
using System;

namespace Valbezo
{
  public enum EUserGameCenterResult
  {
    Success,
    Failed
  }

  /// <summary>
  /// Starts the GameCircle service once it is asked to. Only the last Initialize callback is kept,
  /// and it is answered once.
  /// </summary>
  public class GameCircleSingleton
  {
    private static GameCircleSingleton _instance = null;
    public static GameCircleSingleton Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new GameCircleSingleton();
        }
        return _instance;
      }
    }

    private bool _isInitialized = false;
    public bool IsInitialized { get { return _isInitialized; } }

    private Action<EUserGameCenterResult> _callbackInitialize;

    private GameCircleSingleton()
    {
      GameCircleManager.serviceReadyEvent += () =>
      {
        // Set only here. A later not-ready event leaves it true.
        _isInitialized = true;
        AnswerInitialize(EUserGameCenterResult.Success);
      };
      GameCircleManager.serviceNotReadyEvent += error =>
      {
        Debug.LogError("[GameCircleSingleton] GameCircle is not ready: " + error);
        AnswerInitialize(EUserGameCenterResult.Failed);
      };
    }

    public void Initialize(Action<EUserGameCenterResult> completionAction)
    {
      _callbackInitialize = completionAction;
      GameCircle.init();
    }

    private void AnswerInitialize(EUserGameCenterResult result)
    {
      if (_callbackInitialize != null)
      {
        // Cleared before the call, so a callback that calls Initialize again keeps its new
        // callback. A second event then answers nobody.
        Action<EUserGameCenterResult> callback = _callbackInitialize;
        _callbackInitialize = null;
        callback(result);
      }
    }
  }
}
