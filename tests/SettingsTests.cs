using System.Collections.Generic;
using UnityEngine;
using Valbezo.Game;
using Xunit;

public class SettingsTests
{
  [Fact]
  public void SaveOver450BytesIsRestoredFromPlayerPrefsChunks()
  {
    Host.Start();
    UserSettings.Instance.SetStoredValue(EEnvDict.Player, "name", new string('x', 600));
    UserSettings.Instance.SetStoredValue(EEnvDict.Shop, "coins", 42);
    Assert.Equal(ESaveValbezoError.NoError, UserSettings.Instance.Synchronize());
    Assert.True(PlayerPrefs.HasKey("MainSave1"));

    UserSettings restored = new UserSettings();
    int coins;
    string name;
    Assert.Equal(ESaveValbezoError.NoError, restored.ResLoadInfo);
    Assert.True(restored.GetStoredValue(EEnvDict.Shop, "coins", out coins));
    Assert.True(restored.GetStoredValue(EEnvDict.Player, "name", out name));
    Assert.Equal(42, coins);
    Assert.Equal(600, name.Length);
  }
}
