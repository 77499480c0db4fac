/*
 * Rewards a pet animal by id: ReceiveReward unlocks the pet, reports it to analytics and, once the
 * garden scene is active, creates its character and opens the magic box on the pets tab. Off the
 * garden, that last step is queued with GameController to run on the next garden load.
 */
using UnityEngine.SceneManagement;

public class AnimalReward : BaseReward
{	
	public AnimalReward(string animalId)
	{
		AnimalId = animalId;
	}
	
	public string AnimalId { get; private set; }
	
	public override string GetUIPrefabName()
	{
		throw new System.NotSupportedException();
	}
	
	public override void ReceiveReward()
	{
        // An id with no matching pet makes the reward a no-op: nothing is unlocked or tracked.
        PetAnimal pet = MonoSingleton<GameController>.Instance.MagicBox.GetPetAnimalByName(AnimalId);
        if (pet != null)
        {
            pet.Unlocked = true;
			
			MonoSingleton<AnalyticsController>.Instance.TrackChallangePetUnlocked(AnimalId);
			
            // только в том случае, если мы на гарден-сцене - создаем анимал
            if (SceneManager.GetActiveScene().name != "GardenScene")
            {
                MonoSingleton<GameController>.Instance.AddActionOnGardenLoad(() => { ApplyReward(pet); });
            }
            else
            {
                ApplyReward(pet);
            }
        }
    }

    public override bool IsReceivableFromDCh()
    {
        // Receivable only while no character with this id exists, so an animal already in the
        // garden is not given again.
        return MonoSingleton<GameController>.Instance.GetCharacterByName(AnimalId) == null;
    }

    private void ApplyReward(PetAnimal pet)
    {
        pet.UnlockPetAndCreateCharacter(false);
        OpenMagicBox();
    }

    private void OpenMagicBox()
    {
        UIGameWindow gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        gameWindow.ForceOpenMagicBox();

        UIMagicBoxWindow magicBox = UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox");
        if (magicBox != null)
        {
            magicBox.OpenPetsTab(true);

            DailyChallengeSystem dC = MonoSingleton<GameController>.Instance.DailyChallenges;
            dC.ChangeFUEStep(DailyChallengeSystem.FUEsStep.WonDc);
            // The dc_win hint is delayed one second, after the tab switch and the FUE step change
            // above.
            InvokeHelper.Invoke(() => { dC.ShowFUE("dc_win", new DCFUEParams() { PetName = AnimalId }); }, 1f);
        }
    }
}
