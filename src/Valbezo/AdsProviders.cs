/*
 * Defines the contracts an ads provider meets for interstitials, banners, offer walls and bubbles,
 * and the OfferData record that an offer-wall coin check hands back. Each request method takes a
 * completion action that is called later with success, or with an OfferData for coins. GetFeatures
 * tells which rewarded type a provider offers.
 */
using System;

namespace Valbezo
{
    public enum ERewardedAdsType
    {
        E_REWARDED_ADS_TYPE_WALL,
        E_REWARDED_ADS_TYPE_OFFER_VIDEO
    }

    /// <summary>
    /// One offer-wall answer: the coins received, the error text (empty on success), the provider
    /// that answered and the SDK named in its reply.
    /// </summary>
    public class OfferData
    {
        /// <summary>
        /// The setters are private, so an OfferData cannot change once it is built.
        /// </summary>
        public int Amount { get; private set; }
        public string Error { get; private set; }
        /// <summary>
        /// Lets one callback shared by several providers tell which one answered. The tests check
        /// that it is the very instance that was asked.
        /// </summary>
        public IAdsOfferProvider Provider { get; private set; }
        public string SDKName { get; private set; }

        public OfferData(int amount, string error, IAdsOfferProvider provider, string sdkName)
        {
            Amount = amount;
            Error = error;
            Provider = provider;
            SDKName = sdkName;
        }
    }

    public interface IAdsInterstialProvider
    {
        void CacheInterstitial(string sLocation, Action<bool> completionAction);
        bool IsInterstitialCached(string sLocation);
        void ShowInterstitial(string sLocation, Action<bool> completionAction);
    }

    public interface IAdsBannerProvider
    {
        void ShowBanner(string sLocation);
        void HideBanner();
        int GetBannerAdsHeightInPixels();
        float GetBannerAdsHeightInRatio();
    }

    public interface IAdsOfferProvider
    {
        void OfferInitialize();
        void ShowOfferwall(Action<bool> completionAction);
        void ShowOffer(Action<bool> completionAction);
        void CheckOfferwallCoins(Action<OfferData> completionAction);
        void SpendCoins(string context, int amount);
        bool IsOfferAvailable();
        void CacheOffer(Action<bool> completionAction);
        ERewardedAdsType GetFeatures();
    }

    public interface IAdsBubbleProvider
    {
        void Initialize();
        void ShowBubbles();
        void HideBubbles();
    }
}
