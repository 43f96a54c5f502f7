/*
 * Loads the build configuration lazily, on first use of Instance, and answers lookups from the
 * parsed dictionary. If the asset is missing the dictionary stays empty, so every variable reads
 * empty and every plugin reads as disabled.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Valbezo
{
    /// <summary>
    /// Build configuration, read once from the shipped text asset Resources/BuildConfig, one
    /// "key=value" a line. An unknown key answers an empty string.
    /// </summary>
    public class PlatformBridge
    {
        static PlatformBridge _instance = null;
        public static PlatformBridge Instance {
            get {
                if (_instance == null)
                {
                    _instance = new PlatformBridge();
                }
                return _instance;
            }
        }

        Dictionary<string, string> _buildConfig = new Dictionary<string, string>();

        private PlatformBridge()
        {
            TextAsset buildConfig = Resources.Load<TextAsset>("BuildConfig");
            if (buildConfig == null)
            {
                Debug.LogError("[PlatformBridge] Resources/BuildConfig not found.");
                return;
            }

            // Each line is cut at its first '=' only, and both sides are trimmed, so "a = b=c\r"
            // gives key a with value b=c. Lines without '=' or starting with it are skipped, and a
            // repeated key keeps its last value.
            foreach (string line in buildConfig.text.Split('\n'))
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                {
                    _buildConfig[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }
        }

        public string GetBuildConfigVariable(string name)
        {
            string value;
            return _buildConfig.TryGetValue(name, out value) ? value : string.Empty;
        }

        public bool IsPluginEnabled(string pluginId)
        {
            // Only the exact text true enables a plugin; True, 1 or a missing key do not.
            return GetBuildConfigVariable(pluginId) == "true";
        }
    }
}
