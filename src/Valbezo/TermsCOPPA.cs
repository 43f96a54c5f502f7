/*
 * Singleton front for terms and COPPA handling that forwards calls to a TermsCOPPADriver. The
 * constructor leaves _driver null. While it is null, Initialize and Show do nothing and the URL
 * getters return "Not Supported". OnCriteriaMet is static and raises OnCriteriaMetEvent whether or
 * not a driver exists.
 */
using UnityEngine;
using System;

namespace Valbezo
{
  public class TermsCOPPA
  {
    public TermsCOPPA()
    {
      _driver = null;
    }

    private static TermsCOPPA _instance = null;
    public static TermsCOPPA Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new TermsCOPPA();
        }
        return _instance;
      }
    }

    private TermsCOPPADriver _driver;

    /// <summary>
    /// The callbacks are only handed to the driver, so with no driver they are dropped.
    /// </summary>
    public void Initialize(Action NeedToOpenFct, Action<bool> OnCriteriaMetFct)
    {
      if (_driver != null)
      {
        _driver.InitTerms(NeedToOpenFct, OnCriteriaMetFct);
      }
    }

    public void Show()
    {
      if (_driver != null)
      {
        _driver.ShowTerms();
      }
    }

    public static event Action OnCriteriaMetEvent = null;
    public static void OnCriteriaMet()
    {
      if (OnCriteriaMetEvent != null)
      {
        OnCriteriaMetEvent.Invoke();
      }
    }

    public string GetUrlTOS()
    {
      if (_driver != null)
      {
        return _driver.GetUrlTOS();
      }
      return "Not Supported";
    }

    public string GeturlForPrivacyPolicy()
    {
      if (_driver != null)
      {
        return _driver.GeturlForPrivacyPolicy();
      }
      return "Not Supported";
    }

    public string GeturlForEULA()
    {
      if (_driver != null)
      {
        return _driver.GeturlForEULA();
      }
      return "Not Supported";
    }
  }
}
