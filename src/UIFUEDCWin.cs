/*
 * Tutorial step in the magic box window that highlights the locked skin or pet named in the
 * parameters, depending on which tab is open. OnOpen places the first mask over it, SwitchStage1
 * moves to stage 1 and places the second mask there, and the button closes the tutorial and passes
 * a click to that object.
 */
using System.Linq;
using UnityEngine;

public class UIFUEDCWin : UIFUEObject
{
    public Transform circleMask1;
    public Transform circleMask2;
    private UILockedObject _uiLockedObject;

    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        base.OnOpen(fueWindow);
        DCFUEParams dcfp = _fueWindow.FUEParams as DCFUEParams;
        var magicBoxWindow = UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox");

        // With neither tab open, no object is picked and both masks stay where they were.
        if(magicBoxWindow.IsSkinsTabOpened)
        {
            _uiLockedObject = magicBoxWindow.wardrobeContainer.CharSkins.First(x => x.Origin.Id.Equals(dcfp.SkinName));
        }
        else if(magicBoxWindow.IsPetsTabOpened)
        {
            _uiLockedObject = magicBoxWindow.petsContainer.PetAnimals.First(x => x.Origin.Id.Equals(dcfp.PetName));
        }

        if (_uiLockedObject != null)
        {
            circleMask1.position = _uiLockedObject.transform.position;
        }
    }

    public void SwitchStage1()
    {
        SwitchStage(1);
        if (_uiLockedObject != null)
        {
            circleMask2.position = _uiLockedObject.transform.position;
        }
    }

    public void OnButtonClick()
    {
        _fueWindow.CloseWindow();
        if (_uiLockedObject != null)
        {
            _uiLockedObject.OnIconSkinClick();
        }
    }
}
