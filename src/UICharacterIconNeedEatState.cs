/*
 * Character icon for the need-eat state. A click runs the base click handling, then passes this
 * state to the character's OnBuildingClick.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICharacterIconNeedEatState : UICharactersIconBase
{
    public Image progressBarImage;
    public float minValue = 0.05f;

    protected override void UpdateState()
    {
        base.UpdateState();
    }

    public override PetAnimal.EatState GetIconType()
    {
        return PetAnimal.EatState.NeedEat;
    }

    public override void OnIconClick()
    {
        base.OnIconClick();
        _parent.OnBuildingClick(GetIconType());
    }
}
