/// <summary>
/// Transition that plays a UI sound: the named custom clip when clipType is Custom, otherwise the
/// default clip for that type, and nothing without an audio manager.
/// </summary>
public class BuildingAudioTransition : BuildingTransitionAnimation
{
    public AudioClipType clipType;
    public string customClipName;

    public override void PlayAnimation()
    {
        if (!MonoSingleton<AudioManager>.HasInstance)
        {
            return;
        }

        if (clipType == AudioClipType.Custom)
        {
            MonoSingleton<AudioManager>.Instance.PlayUISound(customClipName);
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayDefaultUISound(clipType);
        }
    }
}
