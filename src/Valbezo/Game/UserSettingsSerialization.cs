/*
 * Saves and loads one object graph with BinaryFormatter, and VersionDeserializationBinder resolves
 * the types when reading. bUsePlayerPref chooses the store. By default the bytes go to PlayerPrefs
 * as base64 chunks of up to 450 bytes under the keys MainSave, MainSave1, MainSave2 and so on.
 * When the whispersync or the debug public save flag is "true", they go to SaveData.mdo at
 * currentFilePath. Load reads chunks up to the first missing key and joins them back in order.
 * Save and Load each log a warning when called again within five seconds, but they still run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Valbezo;

namespace Valbezo.Game
{
  public class UserSettingsSerialization
  {
    #region private members

    private const float DELAY_WARNING = 5f; // sec

    #endregion

    #region public members

    public UserSettingsSerialization()
    {
    }
    /// <summary>
    /// The value -1 means no save or load has happened yet; other values are Time.time seconds.
    /// </summary>
    static float _lastSaveTime = -1f;
    static float _lastloadTime = -1f;


    private static bool bUsePlayerPref
    {
      get
      {
        // if PlayerPref is stored in memory, no save/load available on VALBEZO platforms
        if (PlatformBridge.Instance.GetBuildConfigVariable("valbezo.gamecircle.whispersync.enable") == "true")
        {
          return false;
        }

        if (PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.game.debug.public.save") == "true")
        {
          return false;
        }

        return true;
      }
    }

    /// <summary>
    /// Checks the flags in the same order as bUsePlayerPref, so the whispersync path takes
    /// precedence over the debug public save path.
    /// </summary>
    private static string currentFilePath
    {
      get
      {
        if (PlatformBridge.Instance.GetBuildConfigVariable("valbezo.gamecircle.whispersync.enable") == "true")
        {
          return string.Format("/data/data/{0}/SaveData.mdo", PlatformBridge.Instance.GetBuildConfigVariable("valbezo.application.bundleid"));
        }

        if (PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.game.debug.public.save") == "true")
        {
          return "/storage/emulated/0/media/SaveData.mdo";
        }

        return Application.persistentDataPath + "/SaveData.mdo";
      }
    }

    public static bool DoesFileExist
    {
      get
      {
        return File.Exists(currentFilePath);
      }
    }
    #endregion

    /// <summary>
    /// Index 0 gives "MainSave" and index 2 gives "MainSave2".
    /// </summary>
    private static string GetSavePlayerPrefName(int iPlayerPrefKey)
    {
      string name = "MainSave";
      if (iPlayerPrefKey > 0)
      {
        name += iPlayerPrefKey;
      }

      return name;
    }

    /// <summary>
    /// Returns NoError or UnknowError. The file written here has the SaveData.mdo name that
    /// UserSettingsSerializationOnGameCircle.Save passes to the sync.
    /// </summary>
    public static ESaveValbezoError Save<T>(T data)
    {
      string savePath = currentFilePath;
      if (_lastSaveTime != -1f && (Time.time - _lastSaveTime) < DELAY_WARNING)
      {
        Debug.LogWarning("[Save] Last Save occured in the last " + DELAY_WARNING + " sec");
      }
      _lastSaveTime = Time.time;

      Stream stream = null;
      try
      {
        if (bUsePlayerPref)
        {
          stream = new System.IO.MemoryStream();
        }
        else
        {
          // FileMode.Create truncates any earlier file.
          stream = File.Open(savePath, FileMode.Create);
        }

        BinaryFormatter SaveFormatterBinary = new BinaryFormatter();
        SaveFormatterBinary.Binder = new VersionDeserializationBinder();
        SaveFormatterBinary.Serialize(stream, data);

        // copy to player pref
        if (bUsePlayerPref)
        {
          using (BinaryReader reader = new BinaryReader(stream))
          {
            int nbBytes = 450;
            int indexArray = 0;
            // Serialization left the stream at its end, so it is rewound before reading.
            reader.BaseStream.Position = 0;
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
              // For example, 1000 bytes become chunks of 450, 450 and 100 bytes under MainSave,
              // MainSave1 and MainSave2.
              byte[] saveDataArray = reader.ReadBytes(nbBytes);

              String saveDataString = System.Convert.ToBase64String(saveDataArray);
              PlayerPrefs.SetString(GetSavePlayerPrefName(indexArray), saveDataString);

              ++indexArray;
            }
            // Removing the key just after the last chunk ends the run that Load reads, so leftover
            // chunks from a longer earlier save are not joined in.
            PlayerPrefs.DeleteKey(GetSavePlayerPrefName(indexArray));
          }

          PlayerPrefs.Save();
        }
        stream.Close();

      }
      catch(Exception e)
      {
        if (stream != null) stream.Close();
        Debug.LogError("[Save] An exception has occurred while saving data: " + e.Message);
        // Any failure, including a file that cannot be opened, closes the stream, is logged and is
        // reported as UnknowError.
        return ESaveValbezoError.UnknowError;
      }
      Debug.Log("[Save] Successfully saved data.");
      return ESaveValbezoError.NoError;
    }

    public static ESaveValbezoError Load<T>(ref T loadedData)
    {
      string filePath = currentFilePath;
      bool ok = true;
      if (_lastloadTime != -1f && (Time.time - _lastloadTime) < DELAY_WARNING)
      {
        Debug.LogWarning("[Save] Last Load occured in the last " + DELAY_WARNING + " sec");
      }
      _lastloadTime = Time.time;

      T data = default(T);
      Stream stream = null;
      try
      {
        if (bUsePlayerPref)
        {
          List<byte[]> listSaveDataArray = new List<byte[]>();
          int _arrayIndex = 0;
          while (true)
          {
            string saveDataArrayName = GetSavePlayerPrefName(_arrayIndex);
            bool hasKey = PlayerPrefs.HasKey(saveDataArrayName);
            if (!hasKey)
            {
              break;
            }
            else
            {
              String saveDataArrayString = PlayerPrefs.GetString(saveDataArrayName);
              byte[] saveDataArray = System.Convert.FromBase64String(saveDataArrayString);

              listSaveDataArray.Add(saveDataArray);
            }

            ++_arrayIndex;
          }

          // Having no MainSave key at all means there is no save.
          if (listSaveDataArray.Count == 0)
          {
            return ESaveValbezoError.FileNotExist;
          }

          Debug.Log("[Save] Found " + listSaveDataArray.Count + " save arrays");

          // concat all array
          int saveArraysTotalLength = 0;
          listSaveDataArray.ForEach(a =>
          {
            saveArraysTotalLength += a.Length;
          });

          Debug.Log("[Save] Total length = " + saveArraysTotalLength);

          byte[] saveData = new byte[saveArraysTotalLength];
          int indexStart = 0;
          foreach (var saveArray in listSaveDataArray)
          {
            saveArray.CopyTo(saveData, indexStart);
            indexStart += saveArray.Length;
          }

          Debug.Log("[Save] Arrays concatenated");

          // The joined bytes are then read from memory the same way a file would be.
          stream = new System.IO.MemoryStream(saveData);
        }
        else
        {
          if (!File.Exists(filePath))
          {
            return ESaveValbezoError.FileNotExist;
          }

          stream = File.Open(filePath, FileMode.Open);
        }

        BinaryFormatter SaveFormatterBinary = new BinaryFormatter();
        SaveFormatterBinary.Binder = new VersionDeserializationBinder();

        data = (T)SaveFormatterBinary.Deserialize(stream);
        stream.Close();

      }
      catch (Exception e)
      {
        if (stream != null) stream.Close();
        Debug.LogError("[Save] An exception occurred while loading data: " + e.Message);
        ok = false;
      }

      // loadedData is written only on success; a deserialization error or a null result leaves it
      // unchanged and also returns FileNotExist.
      if (ok && data != null)
      {
        Debug.Log("[Save] Successfully loaded save data.");
        loadedData = data;
        return ESaveValbezoError.NoError;
      }
      else
      {
        Debug.LogError("[Save] Could not load data.");
        return ESaveValbezoError.FileNotExist;
      }
    }
    /// <summary>
    /// With PlayerPrefs only the MainSave key is emptied; MainSave1 and any later chunks are left
    /// in place.
    /// </summary>
    public static ESaveValbezoError CleanSave()
    {
      if (!bUsePlayerPref)
      {
        File.Delete(currentFilePath);
      }
      else
      {
        PlayerPrefs.SetString("MainSave", string.Empty);
        PlayerPrefs.Save();
      }

      return ESaveValbezoError.NoError;
    }
  }
}
