/// <summary>
/// Fills the tutorial text's placeholders with the pet's hours between feedings and its eating
/// count, using the pet name from the parameters; the button closes it.
/// </summary>
public class UIFUEDCDogFeed : UIFUEObject
{
    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        base.OnOpen(fueWindow);
        var pn = (_fueWindow.FUEParams as DCFUEParams).PetName;
        var pet = GameController.Instance.MagicBox.GetPetAnimalByName(pn);
        _fueWindow.textElement.text = string.Format(_fueWindow.textElement.text, pet.GetTimeBetweenEatingToHours(), pet.EatingCount);
    }

    public void OnButtonClick()
    {
        _fueWindow.CloseWindow();
    }
}
