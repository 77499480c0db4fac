using UnityEngine;

/// <summary>
/// The list of debug panel rows: the font they use, and removal of a row by its name.
/// </summary>
public static class DebugPanelViewport
{
    public static Font arial;

    /// <summary>
    /// Destroys the rows whose GameObject has this name.
    /// </summary>
    public static void RemoveField(string name)
    {
        foreach (DebugPanelField field in Object.FindObjectsOfType<DebugPanelField>())
        {
            if (field.name == name)
            {
                Object.Destroy(field.gameObject);
            }
        }
    }
}
