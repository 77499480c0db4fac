/*
 * One-shot floating combo label: it spawns at pos, shows the localized text for its chain length
 * in a random gradient, then destroys itself.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class UIExplosionChainPopupTween : UIElementBaseAnimation
{
    public Vector3 pos;
    public int length;
    public float[] scales;
    public TMP_ColorGradient[] colors;
    bool _animate;
    public override void ShowElement(UIAnimationMode mode = UIAnimationMode.Default)
    {
        _animate = true;
        TMP_Text text = GetComponentInChildren<TMP_Text>();
        text.text = Language.Get("BoomX" + length, "Match3");
        Color c = text.color;
        pos.z = 0f;
        int id = Random.Range(0, colors.Length);
        text.colorGradientPreset = colors[id];
        text.color = Color.clear;
        transform.position = pos;
        transform.localScale = Vector3.one * 0.5f;
        Sequence s = DOTween.Sequence();
        // length must be a valid index into scales. Grow and fade-in take 0.1 s, the hold 0.5 s,
        // and shrink and fade-out 0.2 s, so Destroy fires after about 0.8 s.
        s.Append(transform.DOScale(scales[length], 0.1f));
        s.Join(text.DOColor(c, 0.1f));
        s.AppendInterval(0.5f);
        s.Append(transform.DOScale(0.9f, 0.2f));
        s.Join(text.DOColor(Color.clear, 0.2f));
        Destroy(gameObject, s.Duration());
    }
    public override void HideElement(UIAnimationMode mode = UIAnimationMode.Default)
    {
        Destroy(gameObject);
    }
    public override bool IsAnimationPlaying()
    {
        return _animate;
    }
}
