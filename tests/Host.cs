// Plays the host's part for the tests: a fresh persistentDataPath and build configuration, no Java
// calls or answers yet, and the library's singletons and pending callbacks dropped.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static partial class Host
{
  public static void Start(params string[] buildConfig)
  {
    string folder = Directory.CreateTempSubdirectory("valbezo").FullName;
    Application.persistentDataPath = folder;
    Resources.folder = folder;
    string shipped = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "BuildConfig.txt"));
    // A later line overrides an earlier one.
    File.WriteAllText(Path.Combine(folder, "BuildConfig.txt"), shipped + string.Join("\n", buildConfig));

    AndroidJavaObject.Calls.Clear();
    AndroidJavaObject.Answers.Clear();
    AndroidJavaObject.Absent.Clear();
    foreach (Type type in typeof(Valbezo.PlatformBridge).Assembly.GetTypes().Append(typeof(GameCircleManager)))
      foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        if (!field.IsInitOnly && !type.Name.Contains('<') && (field.Name == "_instance" || typeof(Delegate).IsAssignableFrom(field.FieldType)))
          field.SetValue(null, null);
  }
}
