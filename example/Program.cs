// Plays the host's part (the game, Unity and the Java plugins' replies) and runs each job of the library once.
using System;
using System.Collections.Generic;
using UnityEngine;
using Valbezo;
using Valbezo.Game;

public static class Program
{
  /// <summary>
  /// Java class whose method names, after a dot, form the keys of AndroidJavaObject.Answers for the
  /// Facebook calls below.
  /// </summary>
  const string FacebookPlugin = "com.valbezo.facebook.FacebookPlugin";

  static void Print(string job, object result)
  {
    Console.WriteLine("==> " + job + ": " + result);
  }

  /// <summary>
  /// Formats a Vector3Serializable as (x, y, z). Any other value goes through string concatenation,
  /// so null prints as an empty string.
  /// </summary>
  static string Show(object value)
  {
    Vector3Serializable v = value as Vector3Serializable;
    return v != null ? "(" + v.x + ", " + v.y + ", " + v.z + ")" : "" + value;
  }

  /// <summary>
  /// Prints one line per offer-wall answer. Error is empty when coins arrived, and SDKName is the
  /// first part of the reply, as in "amaads/40".
  /// </summary>
  static void PrintCoins(string job, OfferData offer)
  {
    Print(job, offer.Amount + " coins from '" + offer.SDKName + "', error '" + offer.Error + "'");
  }

  public static void Main()
  {
    // 1. Scrambling
    string scrambled = EncryptorDecryptor.Instance.EncryptAndBase64("Hello Valbezo", "secret");
    Print("EncryptAndBase64", scrambled);
    // Decrypting with the same key, "secret", gives back the original text.
    Print("DecryptAndBase64", EncryptorDecryptor.Instance.DecryptAndBase64(scrambled, "secret"));

    // 2. Settings, restored at the next start
    int launches;
    // Read before anything is set, so it shows what the previous run stored. The increment further
    // down makes each run print one more than the run before.
    UserSettings.Instance.GetStoredValue(EEnvDict.Player, "launches", out launches);
    Print("Restored settings", UserSettings.Instance.ResLoadInfo + ", launches " + launches);
    // Lists every group, Player and Shop, and every key restored from the save, before this run
    // changes anything.
    foreach (KeyValuePair<EEnvDict, Dictionary<string, object>> env in UserSettings.Instance.SaveDataObject.Data)
      foreach (KeyValuePair<string, object> entry in env.Value)
        Print("Restored " + env.Key + "." + entry.Key, Show(entry.Value));
    // Subscribed after the restore listing, so it fires only for the sets that follow and prints
    // each new value through Show.
    UserSettings.EventValueHasChanged += (key, value) => Print("Changed " + key, Show(value));
    UserSettings.Instance.SetStoredValue(EEnvDict.Player, "launches", launches + 1);
    UserSettings.Instance.SetStoredValue(EEnvDict.Player, "name", "Ada");
    UserSettings.Instance.SetStoredValue(EEnvDict.Player, "volume", 0.8f);
    UserSettings.Instance.SetStoredValue(EEnvDict.Shop, "noAds", true);
    // A Vector3 goes in here. The read-back prints it through Show, which gives (1, 2, 3) when it
    // comes back as a Vector3Serializable.
    UserSettings.Instance.SetStoredValue(EEnvDict.Shop, "lastPosition", new Vector3(1f, 2f, 3f));
    string name; float volume; bool noAds; Dictionary<string, object> shop;
    UserSettings.Instance.GetStoredValue(EEnvDict.Player, "name", out name);
    UserSettings.Instance.GetStoredValue(EEnvDict.Player, "volume", out volume);
    UserSettings.Instance.GetStoredValue(EEnvDict.Shop, "noAds", out noAds);
    // Fetches the whole Shop group as one dictionary, so lastPosition is then read from it by key.
    UserSettings.Instance.GetEnvironnementDict(EEnvDict.Shop, out shop);
    Print("Read back", name + ", " + volume + ", " + noAds + ", " + Show(shop["lastPosition"]));
    // Prints what Synchronize returns after all the writes above.
    Print("Synchronize", UserSettings.Instance.Synchronize());

    // 3. BrandBoost
    BrandBoostAndroid brandBoost = new BrandBoostAndroid();
    // The callback is kept until the manager's OnOfferEnded message, which hands it the item name,
    // here "gems".
    brandBoost.ShowAndCheckOffer(item => Print("BrandBoost offer ended", item));
    Host.Send("ValbezoBrandBoostAndroidManager", "OnOfferEnded", "gems");
    // Must be set before ReceiveReward, because it names the Shop key the reward is added to. The
    // tests show 25 added to a stored 10, giving 35.
    ValbezoBrandBoostAndroidManager.moneyName = "money";
    Host.Send("ValbezoBrandBoostAndroidManager", "ReceiveReward", "25");
    int money;
    UserSettings.Instance.GetStoredValue(EEnvDict.Shop, "money", out money);
    Print("BrandBoost shop money", money);

    // 4. Analytics
    Analytics.instance.LogEvent("level_up", new Dictionary<string, string> { { "level", "3" }, { "mode", "hard" } });

    // 5. Chartboost
    Chartboost.Instance.CacheInterstitial("menu", ok => Print("Chartboost cached", ok));
    Host.Send("ValbezoChartboostAndroidManager", "OnCacheInterstitial", "success");
    // Answers maps "class.method" to what the Java call returns, so the cached check below reports
    // true.
    AndroidJavaObject.Answers["com.valbezo.chartboost.ChartboostPlugin.isInterstitialCached"] = true;
    Print("Chartboost is cached", Chartboost.Instance.IsInterstitialCached("menu"));
    // Answered only when OnShowInterstitial arrives. While this interstitial is on screen, the
    // next show is refused.
    Chartboost.Instance.ShowInterstitial("menu", ok => Print("Chartboost shown", ok));
    // Refused at once with false, before the first show gets its answer, as the tests also show.
    Chartboost.Instance.ShowInterstitial("menu", ok => Print("Chartboost second show while on screen", ok));
    Host.Send("ValbezoChartboostAndroidManager", "OnShowInterstitial", "success");
    Chartboost.Instance.OnBackPressed();

    // 6. AmaAds
    AmaAdsAndroid amaAds = new AmaAdsAndroid();
    // The cache result arrives through ValbezoAmaAdsAndroidManager, so each call is followed by
    // the reply it waits for.
    amaAds.CacheInterstitial("level", ok => Print("AmaAds cached", ok));
    Host.Send("ValbezoAmaAdsAndroidManager", "OnCacheInterstitial", "success");
    amaAds.ShowInterstitial("level", ok => Print("AmaAds shown", ok));
    // A reply other than "success" answers false here. The tests show "closed" answering false
    // too.
    Host.Send("ValbezoAmaAdsAndroidManager", "OnShowInterstitial", "failed");
    amaAds.ShowBanner("bottom");
    // The banner height is whatever the Java call answers, so 50 is printed.
    AndroidJavaObject.Answers["com.valbezo.ads.AdsPlugin.getBannerAdsHeightInPixels"] = 50;
    Print("AmaAds banner height", amaAds.GetBannerAdsHeightInPixels());
    amaAds.HideBanner();
    amaAds.ShowOfferwall(ok => Print("AmaAds back from offer wall", ok));
    // The offer wall reports its end through OnApplicationComeBack, which answers true.
    Host.Send("ValbezoAmaAdsAndroidManager", "OnApplicationComeBack");
    amaAds.CheckOfferwallCoins(offer => PrintCoins("AmaAds coins", offer));
    // The reply is split on '/': "amaads" becomes SDKName and 40 becomes Amount, the amount then
    // spent.
    Host.Send("ValbezoAmaAdsAndroidManager", "OnOfferwallCoinsReceived", "amaads/40");
    amaAds.SpendCoins("shop", 40);

    // 7. Offer providers
    ApplifierAndroid applifier = new ApplifierAndroid();
    applifier.ShowOffer(ok => Print("Applifier offer shown", ok));
    Host.Send("ValbezoApplifierAndroidManager", "OnShowOffer", "success");
    applifier.CheckOfferwallCoins(offer => PrintCoins("Applifier coins", offer));
    // The tests show Applifier adding up the numbers after the name, so 10 and 5 give 15, the
    // amount spent next.
    Host.Send("ValbezoApplifierAndroidManager", "OnOfferwallCoinsReceived", "applifier/10/5");
    applifier.SpendCoins("shop", 15);

    BurstlyAndroid burstly = new BurstlyAndroid();
    burstly.ShowOfferwall(ok => Print("Burstly back from offer wall", ok));
    Host.Send("ValbezoBurstlyAndroidManager", "OnApplicationComeBack");
    burstly.CheckOfferwallCoins(offer => PrintCoins("Burstly coins", offer));
    Host.Send("ValbezoBurstlyAndroidManager", "OnOfferwallCoinsReceived", "burstly/120");
    // A second check waits again. This time OnOfferwallCoinsError answers it, with Amount 0 and
    // the error text.
    burstly.CheckOfferwallCoins(offer => PrintCoins("Burstly coins error", offer));
    Host.Send("ValbezoBurstlyAndroidManager", "OnOfferwallCoinsError", "network down");
    burstly.SpendCoins("shop", 120);

    TapjoyAndroid tapjoy = new TapjoyAndroid();
    tapjoy.ShowOfferwall(ok => Print("Tapjoy back from offer wall", ok));
    // Tapjoy takes OnApplicationPause(false) as the user coming back. A pause with true answers
    // nothing.
    Host.Send("ValbezoTapjoyAndroidManager", "OnApplicationPause", false);
    tapjoy.CheckOfferwallCoins(offer => PrintCoins("Tapjoy coins", offer));
    Host.Send("ValbezoTapjoyAndroidManager", "OnOfferwallCoinsReceived", "tapjoy/25");
    tapjoy.CheckOfferwallCoins(offer => PrintCoins("Tapjoy coins error", offer));
    Host.Send("ValbezoTapjoyAndroidManager", "OnOfferwallCoinsError", "no currency");
    tapjoy.SpendCoins("shop", 25);

    FlurryAppCircleAndroid appCircle = new FlurryAppCircleAndroid();
    // Cache and show each keep their own callback in the manager, so each is answered by its own
    // message.
    appCircle.CacheOffer(ok => Print("Flurry AppCircle offer cached", ok));
    Host.Send("ValbezoFlurryAppCircleAndroidManager", "OnCacheOffer", "success");
    appCircle.ShowOffer(ok => Print("Flurry AppCircle offer shown", ok));
    Host.Send("ValbezoFlurryAppCircleAndroidManager", "OnShowOffer", "success");

    // 8. Facebook
    Facebook facebook = Facebook.Instance;
    facebook.Login();
    // Set before preLoginSucceeded, so the token read after login is "user-token".
    AndroidJavaObject.Answers[FacebookPlugin + ".getAccessToken"] = "user-token";
    Host.Send("FacebookManager", "preLoginSucceeded");
    Print("Facebook token", facebook.GetAccessToken());
    facebook.GetPermissions(() => Print("Facebook permissions", string.Join(", ", facebook.Permissions)));
    // Only entries whose value is 1 count as granted, so installed and user_likes are kept and
    // email is dropped.
    Host.FacebookReply("me/permissions", "{\"data\":[{\"installed\":1,\"user_likes\":1,\"email\":0}]}");
    // Needs publish_stream. The first reply grants it, which sends the me/feed post. The second
    // reply then answers the callback with the post id.
    facebook.PostMessage("Hello from Valbezo", (error, result) => Print("Facebook post", MiniJSON.Json.Serialize(result)));
    Host.FacebookReply("requestNewPublishPermissions", "{}");
    Host.FacebookReply("me/feed", "{\"id\":\"post_1\"}");
    facebook.GetScores("me", (error, result) => Print("Facebook scores", MiniJSON.Json.Serialize(result)));
    Host.FacebookReply("me/scores", "{\"data\":[{\"score\":1500}]}");
    // Fetched before PostScore, which uses this app token. The tests show PostScore answering
    // false while no token is held.
    facebook.GetAppAccessToken("app-id", "app-secret", token => Print("Facebook app token", token));
    Host.FacebookReply("oauth/access_token", "access_token=app-token");
    facebook.PostScore("me", 1500, ok => Print("Facebook score posted", ok));
    Host.FacebookReply("me/scores", "true");
    // Both page ids go into one fql query. Only page1 is in the reply, so page1 reads as liked and
    // page2 does not.
    facebook.RequestLikes(ok => Print("Facebook likes", ok + ", page1 liked " + facebook.IsLiked("page1") + ", page2 liked " + facebook.IsLiked("page2")), "page1", "page2");
    Host.FacebookReply("fql", "{\"data\":[{\"page_id\":\"page1\"}]}");
    // The callback waits for the friend list and then for one picture reply per friend. It fires
    // after the last of them.
    facebook.GetFriendsInfos(ok => Print("Facebook friends' pictures", ok + " " + MiniJSON.Json.Serialize(facebook.FriendsPictures)));
    Host.FacebookReply("me/friends", "{\"data\":[{\"id\":\"f1\"},{\"id\":\"f2\"}]}");
    Host.FacebookReply("f1/picture", "{\"data\":{\"url\":\"https://pictures.example/f1.jpg\"}}");
    Host.FacebookReply("f2/picture", "{\"data\":{\"url\":\"https://pictures.example/f2.jpg\"}}");
    // Only opens a dialog, so no reply follows.
    facebook.ShowPostMessageDialogWithOptions("https://valbezo.example", "Valbezo", "https://valbezo.example/icon.png", "Play now");
    facebook.UserInfos("nobody", (error, result) => Print("Facebook failed request", error));
    // The third argument sends the failure message instead, so the callback gets an error built
    // from "user not found".
    Host.FacebookReply("nobody", "user not found", "customRequestFailed");

    // 9. Rating
    Print("Rating enabled", RateThisApp.Instance.IsEnable());
    RateThisApp.Instance.LaunchRateThisApp();

    // 10. Facades without a driver
    int javaCalls = AndroidJavaObject.Calls.Count;
    Print("TermsCOPPA terms of service", TermsCOPPA.Instance.GetUrlTOS());
    TermsCOPPA.Instance.Show();
    ChillingoOfferSDK.Instance.ShowBubbles();
    DistantSaveCloud.Instance.SendDistantSave();
    Print("Java calls made by TermsCOPPA, ChillingoOfferSDK and DistantSaveCloud", AndroidJavaObject.Calls.Count - javaCalls);
    TermsCOPPA.OnCriteriaMetEvent += () => Print("TermsCOPPA", "criteria met");
    // Raises the event directly, so the handler added just above prints "criteria met".
    TermsCOPPA.OnCriteriaMet();
  }
}
