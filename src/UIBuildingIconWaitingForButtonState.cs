/*
 * Building icon variant that only reports the waiting-for-button type.
 */
using UnityEngine;

public class UIBuildingIconWaitingForButtonState : UIBuildingIconBase
{
    public override BuildingIconType GetIconType()
    {
        return BuildingIconType.WaitingForButton;
    }
}
