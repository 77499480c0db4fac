/*
 * Plays a UI sound through the AudioManager singleton and does nothing when no AudioManager
 * exists. A Custom clip type plays customClipName; any other type is mapped by AudioManager to a
 * built-in clip.
 */
using UnityEngine;

public class AudioEmitter : MonoBehaviour
{
    public AudioClipType clipType;
    public string customClipName;

    public void PlayUISound()
    {
        if (!MonoSingleton<AudioManager>.HasInstance)
            return;
        if(clipType == AudioClipType.Custom)
        {
            MonoSingleton<AudioManager>.Instance.PlayUISound(customClipName);
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayDefaultUISound(clipType);
        }
    }
}
