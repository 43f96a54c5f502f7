// Stand-in for the Unity engine (not rebuilt): Debug, Object, GameObject, MonoBehaviour, Vector3, Time,
// Application, Resources and TextAsset, behaving plainly so that the scripts run as on an Android player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
  public static class Debug
  {
    public static void Log(object message) { Console.WriteLine(message); }
    public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
    public static void LogError(object message) { Console.WriteLine("Error: " + message); }
  }

  public class Object
  {
    // There are no scenes here, so there is nothing to keep an object from.
    public static void DontDestroyOnLoad(Object target) { }
  }

  public class MonoBehaviour : Object { }

  public class GameObject : Object
  {
    static readonly List<GameObject> _objects = new List<GameObject>();
    readonly List<MonoBehaviour> _components = new List<MonoBehaviour>();
    public string name;

    public GameObject(string name)
    {
      this.name = name;
      _objects.Add(this);
    }

    public T AddComponent<T>() where T : MonoBehaviour, new()
    {
      T component = new T();
      _components.Add(component);
      return component;
    }

    public static GameObject Find(string name)
    {
      return _objects.Find(o => o.name == name);
    }

    /// <summary>
    /// Calls the named method, whatever its access, on every component that has it, with the value
    /// when the method takes one.
    /// </summary>
    public void SendMessage(string methodName, object value = null)
    {
      bool received = false;
      foreach (MonoBehaviour component in _components)
      {
        MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (method != null)
        {
          method.Invoke(component, method.GetParameters().Length == 0 ? null : new object[] { value });
          received = true;
        }
      }
      if (!received)
        Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }
  }

  public struct Vector3
  {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
  }

  public static class Time
  {
    static readonly DateTime _start = DateTime.Now;
    public static float time { get { return (float)(DateTime.Now - _start).TotalSeconds; } }
  }

  public enum RuntimePlatform { Android }

  public static class Application
  {
    public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
    public static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistentData");
    public static void OpenURL(string url) { Console.WriteLine("[Application] OpenURL " + url); }
  }

  public class TextAsset : Object
  {
    public string text;
  }

  public static class Resources
  {
    /// <summary>The folder that stands for the game's Resources; the host may point it at another.</summary>
    public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

    public static T Load<T>(string path) where T : Object
    {
      string file = Path.Combine(folder, path + ".txt");
      if (typeof(T) != typeof(TextAsset) || !File.Exists(file))
        return null;
      return new TextAsset { text = File.ReadAllText(file) } as T;
    }
  }
}
