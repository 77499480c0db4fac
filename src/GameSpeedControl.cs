/*
 * A debug slider that sets Unity's Time.timeScale; outside debug mode the object hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSpeedControl : MonoBehaviour 
{
	public Slider slider;

	public Text sliderT;

	private float _speedCoef = 10;

	private float _min = 0.5f;

	private float _max = 10f;

	private void Start()
	{
		slider.onValueChanged.AddListener( x => { OnValueChange(); } );
		if (!ResourceManager.GetGeneralSettings().DebugMode)
		{
			gameObject.SetActive(false);
		}
	}

	public void OnValueChange()
	{
		// The slider value is scaled by 10 and clamped to 0.5–10, so 0.3 gives 3.00 and 0 gives
		// 0.50.
		float resSpeed = Mathf.Clamp(slider.value * _speedCoef, _min, _max);
		Time.timeScale = resSpeed;
		sliderT.text = string.Format("{0:0.00}", resSpeed);
	}
}
