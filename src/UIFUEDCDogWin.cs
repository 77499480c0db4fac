/*
 * Tutorial step on the magic box pets tab that puts a mask over the pet named in the parameters
 * and formats the text with that pet's feeding interval and eating count. The button closes the
 * tutorial, records the fed-dog step and shows the dc_dog_feed tutorial for the pet named Dog.
 */
using System.Linq;
using UnityEngine;

public class UIFUEDCDogWin : UIFUEObject
{
    public Transform circleMask1;
    private UILockedObject _uiLockedObject;

    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        base.OnOpen(fueWindow);
        DCFUEParams dcfp = _fueWindow.FUEParams as DCFUEParams;
        var petsWindow = UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox");
        // The pet is matched by its origin id against PetName.
        var uiPet = petsWindow.petsContainer.PetAnimals.First(x => x.Origin.Id.Equals(dcfp.PetName));
        if (uiPet != null)
        {
            circleMask1.position = uiPet.transform.position;
            var pet = uiPet.Origin as PetAnimal;
            _fueWindow.textElement.text = string.Format(_fueWindow.textElement.text, pet.GetTimeBetweenEatingToHours(), pet.EatingCount);

        }
    }

    public void OnButtonClick()
    {
        _fueWindow.CloseWindow();
        GameController.Instance.DailyChallenges.ChangeFUEStep(DailyChallengeSystem.FUEsStep.FedHisDog);
        GameController.Instance.DailyChallenges.ShowFUE("dc_dog_feed", new DCFUEParams()
        {
            PetName = "Dog"
        });
        if (_uiLockedObject != null)
        {
            _uiLockedObject.OnIconSkinClick();
        }
    }
}
