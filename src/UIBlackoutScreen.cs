/*
 * Plays a letterbox blackout: two blind RectTransforms slide toward the middle by tweening their
 * anchors, then a localized caption appears, and hiding slides them back and deactivates the
 * object. Every tween is tagged with this component as its target, so each Show or Hide first
 * kills whatever the other started.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using Assets.Scripts.Core;

public class UIBlackoutScreen : MonoBehaviour
{
    public TMP_Text textElement;
    public RectTransform bottomBlind;
    public RectTransform topBlind;
    public float animDuration = 1f;

    private DG.Tweening.Tweener _topTweener;

    public void Show(string textKey)
    {
        DOTween.Kill(this);
        gameObject.SetActive(true);
        textElement.gameObject.SetActive(false);
        textElement.text = Language.Get(textKey, "Dialogues");
        // Anchors are reset to the open position so the blinds start from the screen edges; the
        // end values (top from 0.45 up, bottom up to 0.55) overlap and cover the full height.
        topBlind.anchorMin = new Vector2(0, 1);
        DOTween.To(() => topBlind.anchorMin, (Vector2 v2) => { topBlind.anchorMin = v2; },
            new Vector2(0f, 0.45f), animDuration).SetTarget(this);
        bottomBlind.anchorMax = new Vector2(1f, 0f);
        _topTweener = DOTween.To(() => bottomBlind.anchorMax, (Vector2 v2) => { bottomBlind.anchorMax = v2; },
            new Vector2(1f, 0.55f), animDuration).SetTarget(this);
        // Only the bottom blind's tween carries the callback; both share one duration, so they
        // finish together.
        _topTweener.OnComplete(ShowTextElement);
    }

    public void Hide()
    {
        DOTween.Kill(this);
        textElement.gameObject.SetActive(false);
        DOTween.To(() => topBlind.anchorMin, (Vector2 v2) => { topBlind.anchorMin = v2; },
            new Vector2(0, 1), animDuration).SetTarget(this);
        _topTweener = DOTween.To(() => bottomBlind.anchorMax, (Vector2 v2) => { bottomBlind.anchorMax = v2; },
            new Vector2(1f, 0f), animDuration).SetTarget(this);
        _topTweener.OnComplete(SetGameObjectNotActive);
    }

    private void ShowTextElement()
    {
        textElement.gameObject.SetActive(true);
    }

    private void SetGameObjectNotActive()
    {
        gameObject.SetActive(false);
    }
}
