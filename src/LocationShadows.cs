/*
 * Darkens a location's sprites until the quest chapter reaches it. When GameController raises
 * OnLocationAssetsLoad, Init compares locationIndex with the current chapter, tints every child
 * SpriteRenderer white or shadowColor and registers this component with Locations. The
 * context-menu methods set or fade the same tint, and a fade runs as a coroutine that any restore
 * cancels.
 */
using System.Collections;
using Assets.Scripts.Quests;
using UnityEngine;

public class LocationShadows : MonoBehaviour
{
    [Header("Building Settings (для плашки)")]
    public string buildingName;
    public string progressSkin;

    public int locationIndex;
    public string locationName;

    public Color shadowColor = new Color(0.4f, 0.4f, 0.4f, 1f);

    public float timeOfChange = 3.0f;

    private void OnEnable()
    {
        // Subscribed only while enabled, so a disabled location ignores asset loads.
        MonoSingleton<GameController>.Instance.OnLocationAssetsLoad += Init;
    }

    private void OnDisable()
    {
        if (MonoSingleton<GameController>.HasInstance)
        {
            MonoSingleton<GameController>.Instance.OnLocationAssetsLoad -= Init;
        }
    }

    void Init()
    {
        int currChapter = MonoSingleton<QuestSystem>.Instance.GetCurrentChapter().LocationIndex;
        // Locations at or before the current chapter's index are shown in full color; e.g. with
        // chapter 3, index 2 is restored and index 4 is shadowed.
        if (locationIndex <= currChapter)
        {
            RestoreToWhite();

            // Если указано имя постройки, добавили заглушку на нее
            if (!string.IsNullOrEmpty(buildingName) && !string.IsNullOrEmpty(progressSkin))
                MonoSingleton<GameController>.Instance.Locations.ProgressBuilding(buildingName, progressSkin);
        }
        else
        {
            ChangeSpritesColor();
        }

        // Registered in both cases, so Locations holds lit and shadowed locations alike.
        MonoSingleton<GameController>.Instance.Locations.AddLocationShadow(this);
    }

    [ContextMenu("ChangeSpritesColor")]
    public void ChangeSpritesColor()
    {
        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sprite in sprites)
        {
            sprite.color = shadowColor;
        }
    }

    [ContextMenu("RestoreToWhite")]
    public void RestoreToWhite()
    {
        // Stopping coroutines first keeps a running fade from overwriting the white on later
        // frames.
        StopAllCoroutines();

        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sprite in sprites)
        {
            sprite.color = Color.white;
        }
    }

    [ContextMenu("ChangeSpritesColorInTime")]
    public void ChangeSpritesColorInTime()
    {
        // Resets to white, which also stops any fade in progress, before fading toward
        // shadowColor.
        RestoreToWhite();
        StartCoroutine(ChangeSpritesColorInTime(Color.white, shadowColor, timeOfChange));
    }

    [ContextMenu("RestoreToWhiteInTime")]
    public void RestoreToWhiteInTime()
    {
        StopAllCoroutines();
        StartCoroutine(ChangeSpritesColorInTime(shadowColor, Color.white, timeOfChange));
    }

    private IEnumerator ChangeSpritesColorInTime(Color startColor, Color endColor, float time)
    {
        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
        float currTime = 0f;
        do
        {
            // The blend factor is elapsed time over total time: with time 3, after 1.5 seconds the
            // sprites sit halfway between the two colors.
            Color lerpedColor = Color.Lerp(startColor, endColor, currTime / time);
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].color = lerpedColor;
            }
            currTime += Time.deltaTime;
            // One step per frame, with elapsed time advanced by that frame's deltaTime.
            yield return new WaitForEndOfFrame();
        } while (currTime <= time);
    }
}
