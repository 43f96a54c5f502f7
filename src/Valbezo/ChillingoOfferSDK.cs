/*
 * Lazily created facade for showing and hiding offer bubbles through a driver. The constructor
 * sets the driver to null and nothing here assigns another, so Initialize, ShowBubbles and
 * HideBubbles all return without effect.
 */
namespace Valbezo
{
    public class ChillingoOfferSDK : IAdsBubbleProvider
    {
        static ChillingoOfferSDK _instance = null;
        public static ChillingoOfferSDK Instance {
            get {
                if (_instance == null)
                {
                    _instance = new ChillingoOfferSDK();
                }
                return _instance;
            }
        }

        ChillingoOfferSDKDriver _driver;
        public ChillingoOfferSDK()
        {
            _driver = null;
            Initialize();
        }

        public void Initialize()
        {
            if (_driver != null)
                _driver.Initialize();
        }

        public void ShowBubbles()
        {
            if (_driver != null)
                _driver.ShowBubbles();
        }

        public void HideBubbles()
        {
            if (_driver != null)
                _driver.HideBubbles();
        }
    }
}
