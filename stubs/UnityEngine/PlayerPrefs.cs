// Stand-in for Unity's PlayerPrefs: the values live in memory, Save writes them to PlayerPrefs.json in
// Application.persistentDataPath, and they are read back from there at the next start.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
  public static class PlayerPrefs
  {
    static Dictionary<string, string> _values;
    static string _loadedFrom;

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

    // Read again whenever the host chooses another persistentDataPath.
    static Dictionary<string, string> Values
    {
      get
      {
        if (_loadedFrom != Application.persistentDataPath)
        {
          _loadedFrom = Application.persistentDataPath;
          _values = File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();
        }
        return _values;
      }
    }

    public static void SetString(string key, string value) { Values[key] = value; }
    public static bool HasKey(string key) { return Values.ContainsKey(key); }
    public static void DeleteKey(string key) { Values.Remove(key); }

    public static string GetString(string key)
    {
      string value;
      return Values.TryGetValue(key, out value) ? value : string.Empty;
    }

    public static void Save()
    {
      Directory.CreateDirectory(Application.persistentDataPath);
      File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }
  }
}
