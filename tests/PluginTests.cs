/*
 * Checks each ads, analytics and rating wrapper against the mock host. Every test restarts Host,
 * makes a call, plays the Java reply with Host.Send to the manager named after the plugin, then
 * compares the callback results and the calls recorded in AndroidJavaObject.Calls. Answers sets
 * the return value of a Java method, and Absent makes a plugin class fail to load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

public class PluginTests
{
  [Fact]
  public void BrandBoostRewardIsCreditedToTheShopMoney()
  {
    Host.Start();
    string ended = null;
    new BrandBoostAndroid().ShowAndCheckOffer(item => ended = item);
    Host.Send("ValbezoBrandBoostAndroidManager", "OnOfferEnded", "gems");
    Assert.Equal("gems", ended);

    ValbezoBrandBoostAndroidManager.moneyName = "gold";
    // Preset to 10, so the test shows the reward is added (10 + 25 = 35) and not written over.
    UserSettings.Instance.SetStoredValue(EEnvDict.Shop, "gold", 10);
    Host.Send("ValbezoBrandBoostAndroidManager", "ReceiveReward", "25");
    int gold;
    // Read through a fresh UserSettings, so the check shows the credit is held in the store and
    // not only in Instance.
    new UserSettings().GetStoredValue(EEnvDict.Shop, "gold", out gold);
    Assert.Equal(35, gold);
  }

  [Fact]
  public void AnalyticsEventReachesFlurryFlattened()
  {
    Host.Start();
    Analytics.instance.LogEvent("level_up", new Dictionary<string, string> { { "level", "3" }, { "mode", "hard" } });
    // Parameters are flattened into one string, each pair as key;value followed by |, so the last
    // pair also ends with |.
    Assert.Contains("com.valbezo.flurry.FlurryPlugin.logEvent(level_up, level;3|mode;hard|)", AndroidJavaObject.Calls);
  }

  [Fact]
  public void FlurryEventWithNoNameIsNotSent()
  {
    Host.Start();
    // An empty or null event name is dropped before any Java call.
    Analytics.instance.LogEvent("", null);
    Analytics.instance.LogEvent(null, null);
    Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.Contains("logEvent"));
  }

  [Fact]
  public void ChartboostShowsAnInterstitial()
  {
    Host.Start();
    bool? shown = null;
    // With a null location, the Java call carries no argument.
    Chartboost.Instance.ShowInterstitial(null, ok => shown = ok);
    Assert.Contains("com.valbezo.chartboost.ChartboostPlugin.showInterstitial()", AndroidJavaObject.Calls);
    Host.Send("ValbezoChartboostAndroidManager", "OnShowInterstitial", "success");
    Assert.True(shown);
  }

  [Fact]
  public void ChartboostRefusesASecondShowUntilTheFirstEnds()
  {
    Host.Start();
    List<string> answers = new List<string>();
    Chartboost.Instance.ShowInterstitial("menu", ok => answers.Add("first " + ok));
    // Refused at once with false while the first is on screen, so it is answered before the first.
    Chartboost.Instance.ShowInterstitial("menu", ok => answers.Add("second " + ok));
    Host.Send("ValbezoChartboostAndroidManager", "OnShowInterstitial", "success");
    Chartboost.Instance.ShowInterstitial("menu", ok => answers.Add("third " + ok));
    // This resume answers nothing, yet the fourth show still reaches Java. That makes three
    // showInterstitial calls in all; the second was never sent.
    Host.Send("ValbezoChartboostAndroidManager", "OnActivityResume");
    Chartboost.Instance.ShowInterstitial("menu", ok => answers.Add("fourth " + ok));
    Assert.Equal(new[] { "second False", "first True" }, answers);
    Assert.Equal(3, AndroidJavaObject.Calls.FindAll(c => c.EndsWith("showInterstitial(menu)")).Count);
  }

  [Fact]
  public void AmaAdsServesInterstitialBannerAndOfferWall()
  {
    Host.Start();
    AmaAdsAndroid amaAds = new AmaAdsAndroid();
    List<string> answers = new List<string>();
    amaAds.CacheInterstitial("level", ok => answers.Add("cached " + ok));
    Host.Send("ValbezoAmaAdsAndroidManager", "OnCacheInterstitial", "success");
    amaAds.ShowInterstitial("level", ok => answers.Add("shown " + ok));
    // A reply other than success, here closed, answers false.
    Host.Send("ValbezoAmaAdsAndroidManager", "OnShowInterstitial", "closed");
    amaAds.ShowBanner("bottom");
    AndroidJavaObject.Answers["com.valbezo.ads.AdsPlugin.getBannerAdsHeightInPixels"] = 50;
    answers.Add("height " + amaAds.GetBannerAdsHeightInPixels());
    amaAds.HideBanner();
    amaAds.ShowOfferwall(ok => answers.Add("back " + ok));
    Host.Send("ValbezoAmaAdsAndroidManager", "OnApplicationComeBack");
    amaAds.CheckOfferwallCoins(offer => answers.Add(offer.SDKName + " " + offer.Amount));
    Host.Send("ValbezoAmaAdsAndroidManager", "OnOfferwallCoinsReceived", "amaads/40");
    amaAds.SpendCoins("shop", 40);

    Assert.Equal(new[] { "cached True", "shown False", "height 50", "back True", "amaads 40" }, answers);
    Assert.Contains("com.valbezo.ads.AdsPlugin.showBanner(bottom)", AndroidJavaObject.Calls);
    Assert.Contains("com.valbezo.ads.AdsPlugin.hideBanner()", AndroidJavaObject.Calls);
    // Context and amount travel together as one "context/amount" argument.
    Assert.Contains("com.valbezo.ads.AdsPlugin.spendCoins(shop/40)", AndroidJavaObject.Calls);
  }

  [Fact]
  public void ApplifierShowsAnOfferAndReportsCoins()
  {
    Host.Start();
    ApplifierAndroid applifier = new ApplifierAndroid();
    bool? shown = null;
    OfferData coins = null;
    applifier.ShowOffer(ok => shown = ok);
    Host.Send("ValbezoApplifierAndroidManager", "OnShowOffer", "success");
    applifier.CheckOfferwallCoins(offer => coins = offer);
    Host.Send("ValbezoApplifierAndroidManager", "OnOfferwallCoinsReceived", "applifier/15");
    Assert.True(shown);
    Assert.Equal((15, "applifier"), (coins.Amount, coins.SDKName));
    // Provider is the very instance that was asked, so a shared callback can tell providers apart.
    Assert.Same(applifier, coins.Provider);
    applifier.SpendCoins("shop", 15);
    Assert.Contains("com.valbezo.applifier.ApplifierPlugin.spendCoins(shop/15)", AndroidJavaObject.Calls);
  }

  [Fact]
  public void BurstlyOfferWallReturnsAndReportsCoinsOrError()
  {
    Host.Start();
    BurstlyAndroid burstly = new BurstlyAndroid();
    List<string> answers = new List<string>();
    burstly.ShowOfferwall(ok => answers.Add("back " + ok));
    Host.Send("ValbezoBurstlyAndroidManager", "OnApplicationComeBack");
    burstly.CheckOfferwallCoins(offer => answers.Add(offer.SDKName + " " + offer.Amount));
    Host.Send("ValbezoBurstlyAndroidManager", "OnOfferwallCoinsReceived", "burstly/120");
    burstly.CheckOfferwallCoins(offer => answers.Add(offer.Error + " " + offer.Amount));
    // An error answers with Amount 0 and the message as Error.
    Host.Send("ValbezoBurstlyAndroidManager", "OnOfferwallCoinsError", "network");
    burstly.SpendCoins("shop", 120);
    Assert.Equal(new[] { "back True", "burstly 120", "network 0" }, answers);
    Assert.Contains("com.valbezo.burstly.BurstlyPlugin.spendCoins(shop/120)", AndroidJavaObject.Calls);
  }

  [Fact]
  public void TapjoyOfferWallReturnsAndReportsCoinsOrError()
  {
    Host.Start();
    TapjoyAndroid tapjoy = new TapjoyAndroid();
    List<string> answers = new List<string>();
    tapjoy.ShowOffer(ok => answers.Add("back " + ok));
    // Pausing does not count as coming back; only pause false answers.
    Host.Send("ValbezoTapjoyAndroidManager", "OnApplicationPause", true);
    Assert.Empty(answers);
    Host.Send("ValbezoTapjoyAndroidManager", "OnApplicationPause", false);
    tapjoy.CheckOfferwallCoins(offer => answers.Add(offer.SDKName + " " + offer.Amount));
    Host.Send("ValbezoTapjoyAndroidManager", "OnOfferwallCoinsReceived", "tapjoy/25");
    tapjoy.CheckOfferwallCoins(offer => answers.Add(offer.Error + " " + offer.Amount));
    Host.Send("ValbezoTapjoyAndroidManager", "OnOfferwallCoinsError", "no currency");
    tapjoy.SpendCoins("shop", 25);
    Assert.Equal(new[] { "back True", "tapjoy 25", "no currency 0" }, answers);
    Assert.Contains("com.valbezo.tapjoy.TapjoyPlugin.spendCoins(shop/25)", AndroidJavaObject.Calls);
  }

  [Fact]
  public void FlurryAppCircleCachesAndShowsAnOffer()
  {
    Host.Start();
    FlurryAppCircleAndroid appCircle = new FlurryAppCircleAndroid();
    List<string> answers = new List<string>();
    appCircle.CacheOffer(ok => answers.Add("cached " + ok));
    Host.Send("ValbezoFlurryAppCircleAndroidManager", "OnCacheOffer", "success");
    appCircle.ShowOffer(ok => answers.Add("shown " + ok));
    Host.Send("ValbezoFlurryAppCircleAndroidManager", "OnShowOffer", "failed");
    Assert.Equal(new[] { "cached True", "shown False" }, answers);
  }

  [Fact]
  public void CoinsMessagesAreReadByEachManagersRule()
  {
    Host.Start();
    List<int> amounts = new List<int>();
    new ApplifierAndroid().CheckOfferwallCoins(offer => amounts.Add(offer.Amount));
    // Applifier adds up the numbers after the name, so 10 and 5 give 15 and the x is ignored.
    Host.Send("ValbezoApplifierAndroidManager", "OnOfferwallCoinsReceived", "applifier/10/5/x");
    new BurstlyAndroid().CheckOfferwallCoins(offer => amounts.Add(offer.Amount));
    // Burstly reads only the first number, so the amount is 120.
    Host.Send("ValbezoBurstlyAndroidManager", "OnOfferwallCoinsReceived", "burstly/120/5");
    new TapjoyAndroid().CheckOfferwallCoins(offer => amounts.Add(offer.Amount));
    // A part that is not a number gives Amount 0.
    Host.Send("ValbezoTapjoyAndroidManager", "OnOfferwallCoinsReceived", "tapjoy/x");
    new AmaAdsAndroid().CheckOfferwallCoins(offer => amounts.Add(offer.Amount));
    // AmaAds also reads only the first number, so the amount is 40.
    Host.Send("ValbezoAmaAdsAndroidManager", "OnOfferwallCoinsReceived", "amaads/40/2");
    // A second message with no new request reaches nobody.
    Host.Send("ValbezoAmaAdsAndroidManager", "OnOfferwallCoinsReceived", "amaads/1");
    Assert.Equal(new[] { 15, 120, 0, 40 }, amounts);
  }

  [Fact]
  public void MissingPluginClassesAnswerAtOnce()
  {
    Host.Start();
    // Absent makes the lookup of each plugin class fail, so every wrapper keeps a null Java object
    // and answers at once.
    foreach (string plugin in new[] { "applifier.ApplifierPlugin", "chartboost.ChartboostPlugin", "flurryappcircle.FlurryAppCirclePlugin", "ads.AdsPlugin", "tapjoy.TapjoyPlugin", "facebook.FacebookPlugin" })
      AndroidJavaObject.Absent.Add("com.valbezo." + plugin);
    List<string> answers = new List<string>();
    ApplifierAndroid applifier = new ApplifierAndroid();
    applifier.CheckOfferwallCoins(offer => answers.Add(offer.Error));
    applifier.ShowOffer(ok => answers.Add("applifier " + ok));
    Chartboost.Instance.CacheInterstitial("menu", ok => answers.Add("chartboost cache " + ok));
    Chartboost.Instance.ShowInterstitial("menu", ok => answers.Add("chartboost show " + ok));
    new FlurryAppCircleAndroid().ShowOffer(ok => answers.Add("appcircle " + ok));
    answers.Add("available " + applifier.IsOfferAvailable() + " " + new TapjoyAndroid().IsOfferAvailable());
    answers.Add("banner " + new AmaAdsAndroid().GetBannerAdsHeightInPixels());
    answers.Add("facebook " + Facebook.Instance.IsSessionValid() + " '" + Facebook.Instance.GetAccessToken() + "'");
    // With the plugins absent, the coin check answers "not initialized", shows answer false,
    // availability false, banner height 0, and Facebook false with an empty token.
    Assert.Equal(new[] { "not initialized", "applifier False", "chartboost cache False", "chartboost show False",
      "appcircle False", "available False False", "banner 0", "facebook False ''" }, answers);
    Assert.False(Chartboost.Instance.IsInterstitialCached("menu"));
  }

  [Fact]
  public void RatingOpensTheConfiguredPageOnlyWhenEnabled()
  {
    Host.Start();
    StringWriter output = new StringWriter();
    TextWriter console = Console.Out;
    // The host writes the opened URL to the console, so output is captured here and the console
    // restored before the check.
    Console.SetOut(output);
    Assert.True(RateThisApp.Instance.IsEnable());
    RateThisApp.Instance.LaunchRateThisApp();
    Console.SetOut(console);
    Assert.Contains("OpenURL market://details?id=com.valbezo.game", output.ToString());

    // This config line sets the rater flag to false, and IsEnable follows it.
    Host.Start("valbezo.rater.enabled=false");
    Assert.False(RateThisApp.Instance.IsEnable());
  }
}
