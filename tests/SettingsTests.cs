/*
 * These tests check the settings store behind the UserSettings singleton. They cover the keyed
 * scrambling, typed reads and writes in separate environment dictionaries, and the change event.
 * They also cover chunked saving to PlayerPrefs, the file-based debug and cloud-sync paths, and
 * how failed loads are reported. Each test that touches UserSettings first calls Host.Start,
 * optionally with a property string that selects the storage path. Only then does it read
 * UserSettings.Instance or build a new UserSettings, whose constructor loads from that storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Valbezo.Game;
using Xunit;

public class SettingsTests
{
  [Fact]
  public void ScramblingRoundTrips()
  {
    // Mask 0 leaves 'A' (65) as is: table indexes 4 and 1.
    Assert.Equal("EB", EncryptorDecryptor.Instance.EncryptAndBase64("A", "\0"));
    string text = "Longer than the key, so the mask changes";
    // The key is shorter than the text, so the masking has to cycle through the key and still
    // decrypt exactly.
    string scrambled = EncryptorDecryptor.Instance.EncryptAndBase64(text, "key");
    Assert.NotEqual(text, scrambled);
    Assert.Equal(text, EncryptorDecryptor.Instance.DecryptAndBase64(scrambled, "key"));
  }

  [Fact]
  public void ValuesAreReadBackAndEachChangeIsAnnounced()
  {
    Host.Start();
    List<string> changes = new List<string>();
    // The handler records only the key, so the final check compares the order of announcements,
    // one per set.
    UserSettings.EventValueHasChanged += (key, value) => changes.Add(key);
    UserSettings settings = UserSettings.Instance;
    settings.SetStoredValue(EEnvDict.Player, "name", "Ada");
    settings.SetStoredValue(EEnvDict.Player, "level", 3);
    settings.SetStoredValue(EEnvDict.Shop, "volume", 0.5f);
    settings.SetStoredValue(EEnvDict.Shop, "noAds", true);
    settings.SetStoredValue(EEnvDict.Shop, "position", new Vector3(1, 2, 3));

    string name; int level; float volume; bool noAds; Dictionary<string, object> shop;
    Assert.True(settings.GetStoredValue(EEnvDict.Player, "name", out name));
    Assert.True(settings.GetStoredValue(EEnvDict.Player, "level", out level));
    Assert.True(settings.GetStoredValue(EEnvDict.Shop, "volume", out volume));
    Assert.True(settings.GetStoredValue(EEnvDict.Shop, "noAds", out noAds));
    settings.GetEnvironnementDict(EEnvDict.Shop, out shop);
    Assert.Equal(("Ada", 3, 0.5f, true), (name, level, volume, noAds));
    // The raw dictionary holds a Vector3 as a Vector3Serializable, so reading it needs that cast
    // rather than Vector3.
    Assert.Equal(2f, ((Vector3Serializable)shop["position"]).y);
    // Lookups are per dictionary: a key stored under Player is not found under Shop.
    Assert.False(settings.GetStoredValue(EEnvDict.Shop, "name", out name));
    Assert.Equal(new[] { "name", "level", "volume", "noAds", "position" }, changes);
  }

  [Fact]
  public void GetStoredValueKeepsItsTypeRules()
  {
    Host.Start();
    UserSettings settings = UserSettings.Instance;
    settings.SetStoredValue(EEnvDict.Player, "up", 2.7f);
    settings.SetStoredValue(EEnvDict.Player, "down", -0.5f);
    settings.SetStoredValue(EEnvDict.Player, "whole", 4);
    int up, down; float whole; string text; bool flag;
    Assert.True(settings.GetStoredValue(EEnvDict.Player, "up", out up));
    Assert.True(settings.GetStoredValue(EEnvDict.Player, "down", out down));
    // A stored float read as an int is floored: 2.7 gives 2 and -0.5 gives -1, not 0.
    Assert.Equal((2, -1), (up, down));
    // Conversion runs only one way: a stored int is not widened when read as a float.
    Assert.False(settings.GetStoredValue(EEnvDict.Player, "whole", out whole));
    Assert.False(settings.GetStoredValue(EEnvDict.Player, "up", out text));
    Assert.False(settings.GetStoredValue(EEnvDict.Player, "whole", out flag));
    // A failed string read leaves the out value empty rather than null.
    Assert.Equal(string.Empty, text);
  }

  [Fact]
  public void SaveOver450BytesIsRestoredFromPlayerPrefsChunks()
  {
    Host.Start();
    UserSettings.Instance.SetStoredValue(EEnvDict.Player, "name", new string('x', 600));
    UserSettings.Instance.SetStoredValue(EEnvDict.Shop, "coins", 42);
    Assert.Equal(ESaveValbezoError.NoError, UserSettings.Instance.Synchronize());
    // A second chunk key shows that the 600-character save was split across several PlayerPrefs
    // entries.
    Assert.True(PlayerPrefs.HasKey("MainSave1"));

    // The constructor loads from storage itself, and ResLoadInfo reports how that load went.
    UserSettings restored = new UserSettings();
    int coins;
    string name;
    Assert.Equal(ESaveValbezoError.NoError, restored.ResLoadInfo);
    Assert.True(restored.GetStoredValue(EEnvDict.Shop, "coins", out coins));
    Assert.True(restored.GetStoredValue(EEnvDict.Player, "name", out name));
    Assert.Equal(42, coins);
    Assert.Equal(600, name.Length);
  }

  [Fact]
  public void PublicDebugSaveGoesToAFile()
  {
    Host.Start("com.valbezo.game.debug.public.save=true");
    Directory.CreateDirectory("/storage/emulated/0/media");
    File.Delete("/storage/emulated/0/media/SaveData.mdo");
    UserSettings.Instance.SetStoredValue(EEnvDict.Shop, "coins", 7);
    Assert.Equal(ESaveValbezoError.NoError, UserSettings.Instance.Synchronize());

    Assert.True(File.Exists("/storage/emulated/0/media/SaveData.mdo"));
    // With the public debug property set, the save goes only to the media file and no PlayerPrefs
    // entry is written.
    Assert.False(PlayerPrefs.HasKey("MainSave"));
    int coins;
    Assert.True(new UserSettings().GetStoredValue(EEnvDict.Shop, "coins", out coins));
    Assert.Equal(7, coins);
  }

  [Fact]
  public void MissingOrRefusedSaveGivesFileNotExistAndKeepsTheData()
  {
    Host.Start();
    // A fresh start has nothing saved, so the singleton's own load reports FileNotExist.
    Assert.Equal(ESaveValbezoError.FileNotExist, UserSettings.Instance.ResLoadInfo);

    Dictionary<string, object> player;
    UserSettings.Instance.GetEnvironnementDict(EEnvDict.Player, out player);
    UserSettings.Instance.SetStoredValue(EEnvDict.Player, "level", 2);
    // This writes straight into the shared dictionary and bypasses SetStoredValue. Synchronize
    // still reports NoError, yet a later load finds no save.
    player["version"] = new Version(1, 2);
    Assert.Equal(ESaveValbezoError.NoError, UserSettings.Instance.Synchronize());

    SaveData data = new SaveData();
    SaveData kept = data;
    Assert.Equal(ESaveValbezoError.FileNotExist, UserSettingsSerialization.Load(ref data));
    // On failure Load leaves the caller's object in place rather than replacing it.
    Assert.Same(kept, data);
  }

  [Fact]
  public void WhisperSyncMirrorsTheSaveAndNewCloudDataReloadsIt()
  {
    Host.Start("valbezo.gamecircle.whispersync.enable=true");
    Directory.CreateDirectory("/data/data/com.valbezo.game");
    File.Delete("/data/data/com.valbezo.game/SaveData.mdo");
    UserSettings settings = UserSettings.Instance;
    Assert.Contains("com.amazon.ags.GameCirclePlugin.init()", AndroidJavaObject.Calls);
    // The ready message leads the host to ask for a synchronisation that resolves toward cloud
    // data.
    Host.Send("GameCircleManager", "serviceReady");
    Assert.Contains("com.amazon.ags.GameCirclePlugin.whisperSyncSynchronize(AUTO_RESOLVE_TO_CLOUD)", AndroidJavaObject.Calls);

    settings.SetStoredValue(EEnvDict.Player, "playerLevelIndex", 3);
    Assert.Equal(ESaveValbezoError.NoError, settings.Synchronize());
    Assert.True(File.Exists("/data/data/com.valbezo.game/SaveData.mdo"));
    // The progress description is built from playerLevelIndex, so a value of 3 gives "Level 3".
    Assert.Contains("com.amazon.ags.GameCirclePlugin.whisperSyncSynchronizeProgress(Level 3, SaveData.mdo, PLAYER_SELECT)", AndroidJavaObject.Calls);

    settings.SetStoredValue(EEnvDict.Player, "playerLevelIndex", 9);
    // New cloud data makes the settings reload from the local file, so the unsaved 9 is replaced
    // by the saved 3.
    Host.Send("GameCircleManager", "onNewGameData");
    int level;
    UserSettings.Instance.GetStoredValue(EEnvDict.Player, "playerLevelIndex", out level);
    Assert.Equal(3, level);

    // Cloud data with no readable local save keeps what is in memory.
    File.Delete("/data/data/com.valbezo.game/SaveData.mdo");
    Host.Send("GameCircleManager", "onNewGameData");
    UserSettings.Instance.GetStoredValue(EEnvDict.Player, "playerLevelIndex", out level);
    Assert.Equal(3, level);
  }
}
