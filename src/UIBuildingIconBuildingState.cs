/*
 * Building icon that fills a progress bar from the parent quest's remaining time, and skips the
 * update when there is no quest or bar image.
 */
using Assets.Scripts.Quests;
using UnityEngine;
using UnityEngine.UI;

public class UIBuildingIconBuildingState : UIBuildingIconBase
{
    public Image progressBarImage;
    public float minValue = 0.05f;

    protected override void UpdateState()
    {
        base.UpdateState();
        Quest quest = _parent.Parent;
        if (quest == null || progressBarImage == null)
        {
            return;
        }
        // Fraction of the quest already elapsed. For example, 30 remaining of 120 total gives 1 -
        // 0.25 = 0.75.
        float value = 1f - (float)quest.GetRemainingTime() / (float)quest.DurationTotal;
        // Clamping to minValue keeps a sliver of bar visible at the start. With the default 0.05,
        // a value of 0 shows as 0.05.
        progressBarImage.fillAmount = Mathf.Clamp(value, minValue, 1f);
    }

    public override BuildingIconType GetIconType()
    {
        return BuildingIconType.BuildingState;
    }
}
