/*
 * Drives a vertical energy-bar display from a Value between 0 and 1 that other code sets directly.
 * Update reacts only when Value differs from the last value it saw. It then clamps Value, sizes
 * the liquid, moves and scales the top border, sets the backlight opacity and starts or stops the
 * bubbles. Separate public methods play the rainbow's flashing, appear and idle animations and
 * show or hide the rainbow. GetChipBornPos reports the rainbow's world position.
 */
using UnityEngine;
using System.Collections;

public class EnergyBar : MonoBehaviour
{
    public float Value;
    public Transform topBorder;
    public RectTransform rainbow;
    public SpriteRenderer rainbowBacklight;
    public RectTransform liquid;
    public ParticleSystem bubblesPS;
    public ParticleSystem rainbowPS;
    public AnimationCurve topBorderWidthCurve;

    public float rainbowTopShift;
    public float rainbowBottomShift;
    public float topShift;
    public float bottomShift;
    public float liquidMinHeight;
    public float liquidMaxHeight;
    [Range(0f, 1f)]
    public float backlightMinOpacity;
    [Range(0f, 1f)]
    public float backlightMaxOpacity;
    /// <summary>
    /// Starts at -1, outside the clamped range, so the first Update always applies the visuals.
    /// </summary>
    private float prevVal = -1;
    int _prevScreenHeight;
    int _prevScreenWidth;

    void Update()
    {
        if (Value != prevVal)
        {
            // Writing the clamped value into both fields turns an out-of-range input such as 1.4
            // into 1, so it is not reprocessed next frame.
            Value = prevVal = Mathf.Clamp01(Value);

            // For an empty bar the bubbles stop and their live particles are cleared. Any positive
            // value restarts them, but only if they are stopped.
            if (Value == 0)
            {
                this.bubblesPS.Stop();
                this.bubblesPS.Clear();
            }
            else if (this.bubblesPS.isStopped)
            {
                this.bubblesPS.Play();
            }

            // Example: Value 0.5 with liquidMinHeight 10 and liquidMaxHeight 110 gives a liquid
            // height of 60. The border's y is interpolated between bottomShift and topShift in the
            // same way.
            this.liquid.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Lerp(this.liquidMinHeight, this.liquidMaxHeight, this.Value));
            Vector3 p = this.topBorder.transform.localPosition;
            p.y = Mathf.Lerp(this.bottomShift, this.topShift, this.Value);
            this.topBorder.transform.localPosition = p;
            // Only the border's x scale changes; topBorderWidthCurve maps the fill fraction to a
            // width factor.
            this.topBorder.transform.localScale = new Vector3(this.topBorderWidthCurve.Evaluate(this.Value),1,1);
            p.y = Mathf.Clamp(p.y, this.rainbowBottomShift, this.rainbowTopShift);
            this.rainbowBacklight.color = new Color(1, 1, 1, Mathf.Lerp(this.backlightMinOpacity, this.backlightMaxOpacity, this.Value));
        }
    }

    public Vector3 GetChipBornPos()
    {
        return this.rainbow.position;
    }

    public void PlayFilledAnim()
    {
        var animation = this.rainbow.GetComponent<Animation>();
        animation.Play("Flashing");
        this.rainbowPS.Play();
    }
    public void StopFilledAnim()
    {
        var animation = this.rainbow.GetComponent<Animation>();
        animation.Stop();
        this.rainbowPS.Stop();
    }

    public void PlayRefreshAnim()
    {
        // The rainbow and backlight are activated before the animation starts, so the Appear clip
        // plays on a visible object.
        ShowRainbow();
        StartCoroutine(this.PlayRefreshAnimRoutine());
    }

    /// <summary>
    /// Plays Appear, waits until the Animation component reports that nothing is playing, then
    /// switches to Idle.
    /// </summary>
    IEnumerator PlayRefreshAnimRoutine()
    {
        var animation = this.rainbow.GetComponent<Animation>();
        animation.Play("Appear");
        var wait = new WaitWhile(() => animation.isPlaying );
        yield return wait;
        animation.Play("Idle");
    }

    public void HideRainbow()
    {
        this.rainbow.gameObject.SetActive(false);
        this.rainbowBacklight.gameObject.SetActive(false);
    }
    public void ShowRainbow()
    {
        this.rainbow.gameObject.SetActive(true);
        this.rainbowBacklight.gameObject.SetActive(true);
    }
}
