/*
 * Shows one booster's state from the game controller: a lock when locked, otherwise a plus, and
 * either a count badge or a selected mark when any are owned.
 */
using TMPro;
using UnityEngine;

public class UIBoosterElement : MonoBehaviour
{
    public BoosterType boosterType;
    public TMP_Text countTextElement;
    public GameObject goLocked;
    public GameObject goPlus;
    public GameObject goCounter;
    public GameObject goMark;

    public void UpdateElement()
    {
        var boosterCount = GameController.Instance.GetBoosterCount(boosterType);
        var selected = GameController.Instance.IsBoosterSelected(boosterType);
        var locked = GameController.Instance.IsBoosterLocked(boosterType);
        goLocked.SetActive(locked);
        goPlus.SetActive(!locked);
        // Counter and mark split on the selected flag; with zero boosters neither shows.
        goCounter.SetActive(!locked && (boosterCount > 0) && (!selected));
        goMark.SetActive(!locked && (boosterCount > 0) && (selected));

        // Text is written only when the counter is visible, so a hidden counter keeps its old
        // value.
        if(!locked && boosterCount > 0 && !selected) {
            countTextElement.text = boosterCount.ToString();
        }
    }
}
