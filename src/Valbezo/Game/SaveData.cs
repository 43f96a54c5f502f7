/*
 * Serializable save container that holds one string-keyed value dictionary per EEnvDict
 * environment; Data returns the same dictionary as the public field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valbezo.Game
{
  /*don't touch this Class*/
  [Serializable]
  public class SaveData {
	
	  public Dictionary<EEnvDict, Dictionary<string, object>> _userData = new Dictionary<EEnvDict, Dictionary<string, object>>();

    public Dictionary<EEnvDict, Dictionary<string, object>> Data { get { return _userData; } }
}
}
