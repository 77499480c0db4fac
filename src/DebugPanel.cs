using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug values shown by the DebugPanelField rows: each parameter has a category, and a row shows
/// its value only while that category is switched on. Parameters of the default log category are
/// hidden while ignoreDefLog is set.
/// </summary>
public class DebugPanel : MonoBehaviour
{
    public const string DEFAULT_LOG_CATEGORY = "Log";

    public class Parameter
    {
        public string category;
        public string value;
    }

    public static DebugPanel main;

    public Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();
    public Dictionary<string, bool> categories = new Dictionary<string, bool>();
    public bool ignoreDefLog;

    public static bool IsDeflog(string category)
    {
        return category == DEFAULT_LOG_CATEGORY;
    }

    private void Awake()
    {
        main = this;
    }

    private void OnDestroy()
    {
        if (main == this)
        {
            main = null;
        }
    }
}
