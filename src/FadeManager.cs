/*
 * Fades fadeImage's alpha toward a target. Fade sets the target and a speed, and Update steps the
 * alpha toward it each frame through SetAlpha, which also paints the image.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen fade: Fade(true, t) darkens the screen over t seconds, Fade(false, t) clears it.
/// </summary>
public class FadeManager : MonoSingleton<FadeManager>
{
    public Image fadeImage;

    private float _alpha;
    private float _targetAlpha;
    private float _speed;

    public void Fade(bool fadeOut, float duration)
    {
        _targetAlpha = fadeOut ? 1f : 0f;
        if (duration <= 0f)
        {
            SetAlpha(_targetAlpha);
            return;
        }
        // Alpha per second, so 0 to 1 takes duration seconds; 0.5 gives 2 per second. A
        // durationless fade returns above, avoiding division by zero.
        _speed = 1f / duration;
    }

    private void Update()
    {
        if (_alpha != _targetAlpha)
        {
            SetAlpha(Mathf.MoveTowards(_alpha, _targetAlpha, _speed * Time.deltaTime));
        }
    }

    private void SetAlpha(float alpha)
    {
        _alpha = alpha;
        if (fadeImage != null)
        {
            Color color = fadeImage.color;
            color.a = alpha;
            fadeImage.color = color;
            // A fully clear image is switched off.
            fadeImage.gameObject.SetActive(alpha > 0f);
        }
    }
}
