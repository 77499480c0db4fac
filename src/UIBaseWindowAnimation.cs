using UnityEngine;

/// <summary>
/// Open and close animation of a window; UIBaseWindow plays it and polls IsAnimationPlaying to
/// know when the window is completely open or closed.
/// </summary>
public abstract class UIBaseWindowAnimation : MonoBehaviour
{
    public abstract bool IsAnimationPlaying();

    public abstract void PlayOpenAnimation();

    public abstract void PlayCloseAnimation();

    /// <summary>
    /// Called every frame while the window is registered.
    /// </summary>
    public abstract void UpdateAnimation();

    public abstract void HideImmediately();

    public abstract void StopAnimation();

    protected void PlayOpenAudio()
    {
        if (MonoSingleton<AudioManager>.HasInstance)
        {
            MonoSingleton<AudioManager>.Instance.PlayDefaultUISound(AudioClipType.DefaultWindowOpen);
        }
    }

    protected void PlayCloseAudio()
    {
        if (MonoSingleton<AudioManager>.HasInstance)
        {
            MonoSingleton<AudioManager>.Instance.PlayDefaultUISound(AudioClipType.DefaultWindowClose);
        }
    }
}
