/*
 * Runs a staged tutorial overlay. A window calls OnOpen, which stores the window and shows stage
 * 0. Each SwitchStage hides the stage just before the requested index and shows the requested one.
 * Showing a stage activates its elements, then either places the window's text box at the stage's
 * anchor with localized text or hides the text box.
 */
using UnityEngine;
using System;

public class UIFUEObject : MonoBehaviour
{
    public FUEObjectStage[] stages;

    protected UIGameFUEWindow _fueWindow;

    public virtual void OnOpen(UIGameFUEWindow fueWindow)
    {
        this._fueWindow = fueWindow;
        this.SwitchStage(0);
    }

    public void SwitchStage(int stageIndex)
    {
        // Index 0 has no predecessor, so nothing is hidden before the first stage.
        if (stageIndex > 0)
        {
            this.stages[stageIndex - 1].Hide();
        }

        this.stages[stageIndex].Show(this);
    }

    [Serializable]
    public class FUEObjectStage
    {
        public GameObject stageElements;
        public RectTransform textPanelPosition;

        public string localizationTextKey;

        public void Show(UIFUEObject fueObject)
        {
            this.stageElements.SetActive(true);

            // A stage without an anchor rect shows no text box at all.
            if(this.textPanelPosition != null)
            {
                fueObject._fueWindow.ShowTextBox(this.localizationTextKey, this.textPanelPosition);
            }
            else
            {
                fueObject._fueWindow.HideTextBox();
            }
        }

        public void Hide()
        {
            this.stageElements.SetActive(false);
        }
    }
}
