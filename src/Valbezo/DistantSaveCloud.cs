/*
 * Holds one lazily created shared instance that passes initialization, access checks and the
 * fetching and sending of the distant save on to a driver, and does nothing for any of these calls
 * when no driver is set.
 */
namespace Valbezo
{
    public class DistantSaveCloud
    {
        private DistantSaveCloudDriver _driver = null;

        private static DistantSaveCloud _instance = null;

        public static DistantSaveCloud Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Built on the first read of Instance; every later read returns this same
                    // object.
                    _instance = new DistantSaveCloud();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Public, so instances apart from the shared one can be created, each with its own driver
        /// field.
        /// </summary>
        public DistantSaveCloud() {}

        public void Initialize()
        {
            if (_driver != null)
            {
                _driver.Initialize();
            }
        }

        public void CheckAccess()
        {
            if (_driver != null)
            {
                _driver.CheckAccess();
            }
        }

        public void GetDistantSave()
        {
            if (_driver != null)
            {
                _driver.GetDistantSave();
            }
        }

        public void SendDistantSave()
        {
            if (_driver != null)
            {
                _driver.SendDistantSave();
            }
        }
    }
}
