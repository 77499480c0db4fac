/*
 * Drives the sibling Slider, either jumping straight to a value or tweening to it after a 2-second
 * delay.
 */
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
		// Both ends are clamped to at least a twentieth of the maximum, so with a maximum of 100 a
		// value of 2 shows as 5 and the bar never looks empty.
		float minValue = maxValue / 20f;
		float fromValue = oldValue;
		float toValue = needValue;
		fromValue = Mathf.Clamp(fromValue, minValue, maxValue);
		toValue = Mathf.Clamp(toValue, minValue, maxValue);
		if (needAnimation)
		{
			_slider.value = fromValue;
			_slider.DOValue(toValue, 0.6f, false).SetDelay(2f);
		}
		else
		{
			_slider.value = toValue;
		}
	}
}
