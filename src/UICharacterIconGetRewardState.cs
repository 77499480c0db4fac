/*
 * Character icon for the get-reward state. A click runs the base click handling, then passes this
 * state to the character's OnBuildingClick.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICharacterIconGetRewardState : UICharactersIconBase
{
    public Image progressBarImage;
    public float minValue = 0.05f;

    protected override void UpdateState()
    {
        base.UpdateState();
    }

    public override PetAnimal.EatState GetIconType()
    {
        return PetAnimal.EatState.GetReward;
    }

    public override void OnIconClick()
    {
        base.OnIconClick();
        _parent.OnBuildingClick(GetIconType());
    }
}
