/*
 * Pre-level screen that shows the current match-3 level on each open. Its Play button, wired once
 * in CreateWindow, asks SceneLoader to try starting the match-3 scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIMatch3StartWindow : UISimpleWindow
{
    public RectTransform TasksListContainer;
    public GameObject TaskElevent;
    public TMP_Text MatchLevelCountText;
    public Button ButtonPlay;

    Dictionary<String, UIMatch3TaskElement> _taskList = new Dictionary<string, UIMatch3TaskElement>();

    protected override void CreateWindow()
    {
        base.CreateWindow();
        ButtonPlay.onClick.AddListener(OnButtonPlayClick);
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        MatchLevelCountText.text = MonoSingleton<GameController>.Instance.GetMatch3Level().ToString();
    }

    /// <summary>
    /// Copies the TaskElevent object under TasksListContainer. worldPositionStays is false so the
    /// copy takes the container's local layout. The copy is filled with a fixed apple task.
    /// </summary>
    private void AddTaskElement()
    {
        UIMatch3TaskElement taskElement =
            Instantiate(TaskElevent.gameObject).GetComponent<UIMatch3TaskElement>();
        taskElement.transform.SetParent(TasksListContainer, false);
        taskElement.SetTask("apple", "Collect apple");
    }

    public void OnButtonPlayClick()
    {
        MonoSingleton<SceneLoader>.Instance.TryStartMatch3();
    }
}
