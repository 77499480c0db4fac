/*
 * Fills a task panel with one item per level task and hides the panel when it is tapped.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITaskPanelWindow : UIBaseWindow
{
    public Transform LevelTasks;
    public GameObject TaskInfoTemplate;

    public void SetData(Dictionary<string, KeyValuePair<int, int>> desc)
    {
        // A null description leaves the panel's current items untouched.
        if (desc != null)
        {
            foreach (Transform t in LevelTasks)
            {
                Destroy(t.gameObject);
            }

            foreach (var d in desc)
            {
                var go = Instantiate(TaskInfoTemplate, LevelTasks, false) as GameObject;
                var info = go.GetComponent<UICollectTaskInfo>();
                info.SetIcon(d.Value.Key);
                // The count is inserted into the key's format string with one space on each side.
                info.SetData(string.Format(d.Key, " " + d.Value.Value + " "), d.Value.Value);
            }
        }
    }

    public void OnTapAction()
    {
        HUDController.HideTaskPanel();
    }
}
