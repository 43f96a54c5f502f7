/*
 * Singleton that reads the rater URL once, only when the enabled flag is "true", and opens that
 * URL on request.
 */
namespace Valbezo
{
  public class RateThisApp
  {
    private RateThisApp()
    {
      if (PlatformBridge.Instance.GetBuildConfigVariable("valbezo.rater.enabled") == "true")
      {
        _rateUrl = PlatformBridge.Instance.GetBuildConfigVariable("valbezo.rater.url");
      }
    }

    private static RateThisApp _instance = null;
    public static RateThisApp Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new RateThisApp();
        }
        return _instance;
      }
    }

    private string _rateUrl = string.Empty;

    /// <summary>
    /// An empty URL means disabled, whether the flag was off or the URL value itself was empty.
    /// </summary>
    public bool IsEnable()
    {
      return (_rateUrl != string.Empty);
    }

    public void LaunchRateThisApp()
    {
      UnityEngine.Application.OpenURL(_rateUrl);
    }
  }
}
