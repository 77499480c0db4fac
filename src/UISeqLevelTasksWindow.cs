/*
 * Opens before a level in a sequence. It shows the sequence position, lists the current level's
 * tasks and refreshes the booster panel. The play button loads the level and starts it shortly
 * afterwards, and the close button leaves the match-3 level.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Match3Engine;
using TMPro;
using UnityEngine.UI;

public class UISeqLevelTasksWindow : UIBaseWindow
{
    public TMP_Text LevelNum;

    public RectTransform LevelTasksContainer;

    [SerializeField]
    private UIBuyBoostersPanel _buyBoostersPanel;

    public GameObject LevelTaskTemplate;

    public override void OpenWindow()
    {
        // The title format receives the current position in the sequence and the sequence length.
        LevelNum.text = string.Format(Language.Get("PopupTitle.LevelSeq", "Match3"), LevelLoadController.CurrSequenceNum,
            LevelLoadController.CurrSequenceLength);

        Dictionary<string, KeyValuePair<int, int>> desc = LevelLoadController.GetCurrLevelTasks();
        // Old task entries are destroyed before the new list is built, so reopening does not
        // duplicate them.
        foreach (Transform t in LevelTasksContainer)
        {
            Destroy(t.gameObject);
        }

        if (desc != null)
        {
            foreach (var d in desc)
            {
                var go = Instantiate(LevelTaskTemplate, LevelTasksContainer, false) as GameObject;
                var info = go.GetComponent<UICollectTaskInfo>();
                info.SetIcon(d.Value.Key);
                // Each key is a format string and each value pairs an icon id with a count; key
                // "Collect{0}" with count 5 gives "Collect 5 ".
                info.SetData(string.Format(d.Key, " " + d.Value.Value + " "), d.Value.Value);
            }
        }


        _buyBoostersPanel.UpdateBoosters();
        base.OpenWindow();
    }

    public void ButtonCloseAction()
    {
        MonoSingleton<GameController>.Instance.ClearSelectedBoosters();
        MonoSingleton<GameController>.Instance.QuitMatch3Level();
        CloseWindow();
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
    }

    public void ButtonPlayAction()
    {
        LevelLoadController.LoadCurrLevel();

        base.CloseWindow();
        // StartLevel is looked up by name through Invoke, so renaming it stops the HUD and field
        // from appearing; it runs 0.3 s after the window closes.
        Invoke("StartLevel", 0.3f);
    }

    void StartLevel()
    {
        HUDController.ShowHUD();
        MonoSingleton<FieldCamera>.Instance.ShowField();

        MonoSingleton<GameController>.Instance.DailyChallenges.ShowFUE("dc_enter_match3", null);
    }
}
