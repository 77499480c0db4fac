/*
 * Moves the tutorial to stage 1 when a customize button is pressed and selects the building skin
 * at that index in the customize window.
 */
using UnityEngine;

public class UIFUEObjectCustomization : UIFUEObject
{

    public GameObject stage1Elements;
    public GameObject stage2Elements;
    public RectTransform stage1TextPanelPosition;
    public RectTransform stage2TextPanelPosition;

    public void OnCustomizeButtonClick(int index)
    {
        SwitchStage(1);

        var w = UIMainController.Instance.GetWindow<UICustomizeBuildingWindow>("CustomizeBuilding");
        w.SelectBuildingSkin(index);
    }
}
