/*
 * Unlocks a character skin in the magic box as a reward and reports the unlock to analytics. A
 * missing skin is only logged, and only in debug mode. When the reward is received outside the
 * garden scene, a step is queued for garden load. That step opens the magic box on its wardrobe
 * tab, advances the daily-challenge FUE step, and shows the win tip one second later. In the
 * garden scene, nothing is opened.
 */
using UnityEngine.SceneManagement;

public class DressReward : BaseReward
{
    public DressReward(string dressId)
    {
        this.DressId = dressId;
    }
    public string DressId { get; private set; }
    public override void ReceiveReward()
    {
        var magicBox = MonoSingleton<GameController>.Instance.MagicBox;
        CharacterSkin skin = magicBox.GetCharacterSkinByName(DressId);
        if (skin != null )
        {
            skin.Unlocked = true;
            MonoSingleton<AnalyticsController>.Instance.TrackChallangeSkinUnlocked(DressId);
        }
        else if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            UnityEngine.Debug.LogErrorFormat(
                "Reward is received but Skin id: {0} not found in character", this.DressId);
        }

        // This scheduling runs whether or not the skin was found.
        if (SceneManager.GetActiveScene().name != "GardenScene") {
            MonoSingleton<GameController>.Instance.AddActionOnGardenLoad(OpenMagicBox);
        }
    }

    public override bool IsReceivableFromDCh() {
        var skin = MonoSingleton<GameController>.Instance.MagicBox.GetCharacterSkinByName(this.DressId);
        
        if (skin == null) {
            return false;
        }

        return !skin.Unlocked;
    }

    private void OpenMagicBox() {
        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").ForceOpenMagicBox();
        var journalWindow = UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox");
        // The FUE step and tip are skipped if the magic box window cannot be fetched.
        if (journalWindow != null) {
            journalWindow.OpenJournalWardrobeTab(true);
            var dc = MonoSingleton<GameController>.Instance.DailyChallenges;

            dc.ChangeFUEStep(DailyChallengeSystem.FUEsStep.WonDc);
            // The tip runs after a one-second delay and receives the dress id as its skin name.
            InvokeHelper.Invoke(() => {
                dc.ShowFUE("dc_win", new DCFUEParams() {SkinName = this.DressId});
            }, 1f);
        }
    }
}
