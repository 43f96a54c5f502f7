// Stand-in for the Android side of the plugins (the Java plugin classes and the ad, analytics and social
// services behind them), which is not rebuilt. Every call is printed and recorded in Calls; "instance"
// gives the class's one object, or null for a class the host has put in Absent; every other call answers
// what the host has put in Answers under "class.method", else the type's default.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public class AndroidJavaObject : IDisposable
  {
    public static readonly List<string> Calls = new List<string>();
    public static readonly Dictionary<string, object> Answers = new Dictionary<string, object>();
    public static readonly HashSet<string> Absent = new HashSet<string>();
    static readonly Dictionary<string, AndroidJavaObject> _instances = new Dictionary<string, AndroidJavaObject>();

    protected readonly string _className;

    protected AndroidJavaObject(string className) { _className = className; }

    protected T Answer<T>(string methodName, object[] args)
    {
      string call = _className + "." + methodName + "(" + string.Join(", ", args.Select(Format)) + ")";
      Console.WriteLine("[Java] " + call);
      Calls.Add(call);

      if (typeof(T) == typeof(AndroidJavaObject) && methodName == "instance")
      {
        if (Absent.Contains(_className))
          return default(T);
        if (!_instances.ContainsKey(_className))
          _instances[_className] = new AndroidJavaObject(_className);
        return (T)(object)_instances[_className];
      }

      object answer;
      return Answers.TryGetValue(_className + "." + methodName, out answer) ? (T)answer : default(T);
    }

    static string Format(object arg)
    {
      if (arg is IEnumerable && !(arg is string))
        return "[" + string.Join(", ", ((IEnumerable)arg).Cast<object>()) + "]";
      return arg == null ? "null" : arg.ToString();
    }

    public void Call(string methodName, params object[] args) { Answer<object>(methodName, args); }
    public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
    public void Dispose() { }
  }

  public class AndroidJavaClass : AndroidJavaObject
  {
    public AndroidJavaClass(string className) : base(className) { }
    public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
  }
}
