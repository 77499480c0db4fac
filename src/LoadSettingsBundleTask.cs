/// <summary>
/// Loads a bundle the same way as LoadInitialBundleTask and, once the whole pass has completed,
/// reapplies the current language through Language.SwitchLanguage.
/// </summary>
public class LoadSettingsBundleTask : LoadInitialBundleTask
{
    public LoadSettingsBundleTask(string bundleName) : base(bundleName) { }

    public override void DoPostAction()
    {
        base.DoPostAction();
        Language.SwitchLanguage(Language.CurrentLanguage());
    }
}
