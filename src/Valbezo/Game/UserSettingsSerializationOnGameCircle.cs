/*
 * Connects saves to GameCircle whispersync. Load and Save first run Init while the flag is false.
 * Init reads IsInitialized and, if GameCircle is not ready, starts its initialization. On success,
 * that handler subscribes a reload of the local save for new cloud data and then synchronizes,
 * taking the cloud copy when no local file exists. Load always returns UnknowError.
 */
using UnityEngine;
using Valbezo;
using Valbezo.Game;

namespace Valbezo.Game
{
  public class UserSettingsSerializationOnGameCircle
  {
    private UserSettingsSerializationOnGameCircle()
    {

    }

    private static UserSettingsSerializationOnGameCircle _instance = null;

    bool _isGameCircleCorrectlyInitialized = false;


    private void Init()
    {
      Debug.Log("[UserSettingsSerializationOnGameCircle] Entering constructor.. is gameCircle initialized=" + _isGameCircleCorrectlyInitialized);

      // The flag comes only from IsInitialized at this moment, and the success callback does not
      // set it, so Init runs again on later calls until IsInitialized is true.
      _isGameCircleCorrectlyInitialized = GameCircleSingleton.Instance.IsInitialized;
      if (!_isGameCircleCorrectlyInitialized)
      {
        GameCircleSingleton.Instance.Initialize(result =>
          {
            if (result == EUserGameCenterResult.Success)
            {
              // When new cloud data arrives, the local save is reloaded and replaces UserSettings'
              // data, if it loads.
              GameCircleManager.onNewGameDataEvent += delegate
              {
                Debug.Log("[onNewGameDataEvent] Reloading game save file");
                Valbezo.Game.SaveData data = null;
                if (UserSettingsSerialization.Load<Valbezo.Game.SaveData>(ref data) == ESaveValbezoError.NoError)
                  Valbezo.Game.UserSettings.Instance.SaveDataObject = data;
              };

              if (UserSettingsSerialization.DoesFileExist)
              {
                GameCircle.whisperSyncSynchronize();
              }
              else
              {
                // a shadow data is present on gameCircle, download it
                 GameCircle.whisperSyncSynchronize(GameCircleConflictStrategy.AUTO_RESOLVE_TO_CLOUD);
              }
            }
          });
      }
    }

    public static UserSettingsSerializationOnGameCircle Instance {
      get {
        if (_instance == null ) {
          _instance = new UserSettingsSerializationOnGameCircle();
        }
        return _instance;
      }
    }

    public ESaveValbezoError Load()
    {
      if (!_isGameCircleCorrectlyInitialized)
      {
        Init();
      }
     
       return  ESaveValbezoError.UnknowError;
    }

    public ESaveValbezoError Save()
    {
      if (!_isGameCircleCorrectlyInitialized)
      {
        Init();
      }

      if (_isGameCircleCorrectlyInitialized)
      {
        int playerLevelIndex;
        // A missing or non-int playerLevelIndex reads as 0 and names the progress "Level 0"; a
        // value of 4 gives "Level 4".
        UserSettings.Instance.GetStoredValue(EEnvDict.Player, "playerLevelIndex", out playerLevelIndex);
        string name = "Level " + playerLevelIndex;
        GameCircle.whisperSyncSynchronizeProgress(name, "SaveData.mdo", GameCircleConflictStrategy.PLAYER_SELECT);
        return ESaveValbezoError.NoError;
      }
      else
      {
        Debug.LogError("[WhisperRestoreProgress] Not initialized properly");
        return ESaveValbezoError.UnknowError;
      }
    }
  }
}
