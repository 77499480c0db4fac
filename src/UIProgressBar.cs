using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIProgressBar : MonoBehaviour
{
	private Slider _slider;

	private void Awake()
	{
		_slider = GetComponent<Slider>();
	}

	public void SetData(float maxValue, float needValue, float oldValue, bool needAnimation)
	{
		_slider.maxValue = maxValue;
		// The lower bound is 1/20 of the maximum, so even zero progress keeps a visible sliver:
		// max 100 gives at least 5.
		float num = maxValue / 20f;
		float num2 = oldValue;
		float num3 = needValue;
		num2 = Mathf.Clamp(num2, num, maxValue);
		num3 = Mathf.Clamp(num3, num, maxValue);
		// The animated path starts at the old value and tweens to the new one over 0.6 seconds
		// after a 2 second delay.
		if (needAnimation)
		{
			_slider.value = num2;
			_slider.DOValue(num3, 0.6f, false).SetDelay(2f);
		}
		else
		{
			_slider.value = num3;
		}
	}
}
