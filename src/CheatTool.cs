/*
 * Draws an immediate-mode debug panel that writes a typed number into the local save as the
 * match-3 level. Pressing the button parses the field, reads the local save JSON, sets
 * Progress.Match3Level and saves it back. A status label reports a parse failure, a missing save
 * or success.
 */
using Assets.Scripts.Server;
using SimpleJSON;
using UnityEngine;

public class CheatTool : MonoBehaviour {
    string _match3Level = string.Empty;
    string _status = string.Empty;

    void OnGUI()
    {
        // The text is kept in _match3Level because OnGUI rebuilds the controls on every call.
        _match3Level = GUI.TextField(new Rect(0, 0, 100, 20), _match3Level);
        GUI.Label(new Rect(0, 60, 500, 20), _status);
        if (GUI.Button(new Rect(0, 40, 100, 20), "Change"))
        {
            int level = 0;
            if (!int.TryParse(_match3Level, out level))
            {
                _status = "NOT A NUMBER !";
                return;
            }

            Server server = MonoSingleton<Server>.CreateInstance(true);
            GlobalStorageController gs = GlobalStorageController.Instance;
            
            JSONClass s = gs.LocalStorage.GetLocalSaves();
            if (s == null)
            {
                _status = "LOCAL SAVE HAS NOT BEEN FOUND !";
                return;
            }

            s["Progress"]["Match3Level"] = new JSONData(level);
            gs.LocalStorage.SaveUserProgress(s);
            
            _status = "OK !";
        }
    }
}
