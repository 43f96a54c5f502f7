/*
 * Keeps the player's settings in memory as a SaveData and saves them through
 * UserSettingsSerialization, adding the GameCircle sync when the whispersync build flag is "true".
 * The lazily created Instance loads saved data in its constructor. The SetStoredValue overloads
 * write into the per-environment dictionary, set changeDone and raise the static
 * EventValueHasChanged. Synchronize writes to storage only when a value was set since its last
 * call. The GetStoredValue overloads succeed only when the stored object has the requested type,
 * and the int overload also accepts floats.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo;
using Valbezo.Game;

#region data save/encrypted

namespace Valbezo.Game
{
  public class UserSettings {
    #region Singleton

    private static UserSettings _instance = null;
    
    /// <summary>
    /// Load replaces the data only on success, so the fresh SaveData stays in place when loading
    /// fails. If Restore throws, the exception is logged and ResLoadInfo keeps NoError.
    /// </summary>
    public UserSettings() {
      _saveData = new SaveData();
      try
      {
        resLoadInfo = Restore();
        if(ESaveValbezoError.NoError != resLoadInfo)
        {
          Debug.Log("[Save] Could not load saved data. Returned error is: " + resLoadInfo.ToString());
        }
      }
      catch(System.Exception e)
      {
        Debug.LogError(string.Format("[Save] Load failed : {0}", e.Message));
      }
    }

    /// <summary>
    /// A static event shared by all instances; handlers receive the key and the object just stored,
    /// but not the environment.
    /// </summary>
    public delegate void EnvValueHasChangedCallBack(string key, object newvalue);
    public static event EnvValueHasChangedCallBack EventValueHasChanged;

    private ESaveValbezoError resLoadInfo = ESaveValbezoError.NoError;
    public ESaveValbezoError ResLoadInfo { get { return resLoadInfo; } }

    public static UserSettings Instance {
      get {
        if (_instance == null ) {
          _instance = new UserSettings();
        }
        return _instance;
      }
    }
    #endregion

    #region utils
    private SaveData _saveData;

    private bool changeDone = false;
    /// <summary>
    /// changeDone is cleared before saving, so a failed save is not retried on the next call unless
    /// another value is set first. The result returned is that of the local save; the GameCircle
    /// Save result is ignored.
    /// </summary>
    public ESaveValbezoError Synchronize()
    {
      if(changeDone)
      {
        changeDone = false;

        ESaveValbezoError saveResult = UserSettingsSerialization.Save<SaveData>(_saveData);

        if (PlatformBridge.Instance.GetBuildConfigVariable("valbezo.gamecircle.whispersync.enable") == "true")
        {
          UserSettingsSerializationOnGameCircle.Instance.Save();
        }
        
        return saveResult;
      }
      else
      {
        return ESaveValbezoError.NoError;
      }
    }

    public ESaveValbezoError Restore()
    {
      // GameCircle Load only starts initialization and sync; the data returned here comes from the
      // local UserSettingsSerialization.Load.
      if (PlatformBridge.Instance.GetBuildConfigVariable("valbezo.gamecircle.whispersync.enable") == "true")
      {
        UserSettingsSerializationOnGameCircle.Instance.Load();
      }

      ESaveValbezoError loadResult = UserSettingsSerialization.Load<SaveData>(ref _saveData);
      return loadResult;
    }

	  /// <summary>
	  /// Replacing the whole SaveData does not set changeDone, so Synchronize will not write it
	  /// until some value is set.
	  /// </summary>
	  public SaveData SaveDataObject {
		  get { return _saveData; }
		  set { _saveData = value; }
	  }
    #endregion

    #region envValue

    /// <summary>
    /// A missing environment gets an empty dictionary that is stored at once, so even reads add
    /// entries to the save data, without setting changeDone.
    /// </summary>
    public void GetEnvironnementDict(EEnvDict env, out Dictionary<string, object> dict)
    {
	    if(SaveDataObject.Data.ContainsKey(env))
	    {
		    dict = SaveDataObject.Data[env];
	    }
	    else
	    {
		    dict = new Dictionary<string, object>();
		    SaveDataObject.Data[env] = dict;
	    }
    }

    public void SetStoredValue(EEnvDict env, string key, string val)
    {
        changeDone = true;
      Dictionary<string, object> dict;
      GetEnvironnementDict(env, out dict);

      // Inserts a new key or overwrites an existing one; the event fires only after the value is
      // stored.
      if(dict.ContainsKey(key))
      {
        dict[key] = val;
      }
      else
      {
        dict.Add(key, val);
      }

      if (UserSettings.EventValueHasChanged != null)
      {
        UserSettings.EventValueHasChanged(key, val);
      }
    }

    public void SetStoredValue(EEnvDict env, string key, Vector3 val)
    {
      changeDone = true;
      // The vector is stored as a Vector3Serializable copy of its three components, and listeners
      // receive that copy rather than the Vector3.
      Vector3Serializable vector = new Vector3Serializable();
      vector.x = val.x;
      vector.y = val.y;
      vector.z = val.z;
      Dictionary<string, object> dict;
      GetEnvironnementDict(env, out dict);

      if (dict.ContainsKey(key))
      {
        dict[key] = vector;
      }
      else
      {
        dict.Add(key, vector);
      }

      if (UserSettings.EventValueHasChanged != null)
      {
        UserSettings.EventValueHasChanged(key, vector);
      }

    }

    public void SetStoredValue(EEnvDict env, string key, float val)
    {
      changeDone = true;
	    Dictionary<string, object> dict;
      GetEnvironnementDict(env, out dict);

      if(dict.ContainsKey(key))
      {
	      dict[key] = val;
      }
      else
      {
	      dict.Add(key, val);
      }

      if (UserSettings.EventValueHasChanged != null)
      {
        UserSettings.EventValueHasChanged(key, val);
      }
    }

    public void SetStoredValue(EEnvDict env, string key, int val)
    {
      changeDone = true;
      Dictionary<string, object> dict;
      GetEnvironnementDict(env, out dict);

      if (dict.ContainsKey(key))
      {
        dict[key] = val;
      }
      else
      {
        dict.Add(key, val);
      }

      if (UserSettings.EventValueHasChanged != null)
      {
        UserSettings.EventValueHasChanged(key, val);
      }
    }

    public void SetStoredValue(EEnvDict env, string key, bool val)
    {
      changeDone = true;
      Dictionary<string, object> dict;
      GetEnvironnementDict(env, out dict);

      if (dict.ContainsKey(key))
      {
        dict[key] = val;
      }
      else
      {
        dict.Add(key, val);
      }

      if (UserSettings.EventValueHasChanged != null)
      {
        UserSettings.EventValueHasChanged(key, val);
      }
    }
    public bool GetStoredValue(EEnvDict env, string key, out string val)
    {
      Dictionary<string, object> dict;
      GetEnvironnementDict(env, out dict);
      object value;
      bool res = dict.TryGetValue(key, out value);

      // The type check is exact, so a value stored under this key by another overload makes this
      // return false with an empty string.
      if (res && value.GetType() ==  typeof(string))
      {
        val = (string)value;
        return true;
      }

      val = string.Empty;
	    return false;
    }
    public bool GetStoredValue(EEnvDict env, string key, out float val)
    {
      Dictionary<string, object> dict;
      GetEnvironnementDict(env, out dict);
      object value;
      bool res = dict.TryGetValue(key, out value);

      // An int stored under the key does not match: the method returns false and 0f.
      if (res && value.GetType() == typeof(float))
      {
        val = (float)value;
        return true;
      }

      val = 0f;
      return false;
    }
    public bool GetStoredValue(EEnvDict env, string key, out int val)
    {
      Dictionary<string, object> dict;
      GetEnvironnementDict(env, out dict);
      object value;
      bool res = dict.TryGetValue(key, out value);
      if (res)
      {
        // Floats are floored, so 2.7 reads as 2 and -2.7 as -3; any other type returns false and
        // 0.
        if (value.GetType() == typeof(float))
        {
          val = (int)System.Math.Floor((float)value);
          return true;
        }
        else if (value.GetType() == typeof(int))
        {
          val = (int)value;
          return true;
        }
        else
        {
          val = 0;
          return false;
        }
      }

      val = 0;
      return false;
    }
    public bool GetStoredValue(EEnvDict env, string key, out bool val)
    {
      Dictionary<string, object> dict;
      GetEnvironnementDict(env, out dict);
      object value;
      bool res = dict.TryGetValue(key, out value);

      if (res && value.GetType() == typeof(bool))
      {
        val = (bool)value;
        return true;
      }

      val = false;
      return false;
    }
    #endregion
  }
}
#endregion
