/*
 * Renders a booster button: a count badge when the count is positive, otherwise a plus icon, plus
 * a looping highlight fade while the booster is active.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class UIBoosterButton : MonoBehaviour
{
	public Image highlight;
	public GameObject plusIcon;
	public GameObject counterIcon;
	public Button buttonRef;
	TMP_Text counterText;
	Sequence _highlightSq;
	void Awake()
	{
		counterText = counterIcon.GetComponentInChildren<TMP_Text>();
		buttonRef = GetComponent<Button>();
	}
	/// <summary>
	/// Each active call rebuilds the loop: the highlight fades to transparent and back, 0.8 s each
	/// way, repeating until an inactive call kills it and hides the image.
	/// </summary>
	public void SetState(int count, bool active)
	{
		if (count > 0) {
			counterText.text = count.ToString();
			counterIcon.SetActive(true);
			plusIcon.SetActive(false);
		} else {
			counterIcon.SetActive(false);
			plusIcon.SetActive(true);
		}
		if (active) {
			highlight.gameObject.SetActive(true);
			highlight.color = Color.white;
			// Only the newest sequence is kept, so any earlier loop is killed before a new
			// one starts.
			if (_highlightSq != null) {
				_highlightSq.Kill();
			}
			_highlightSq = DOTween.Sequence();
			_highlightSq
			.Append(highlight.DOColor(new Color(1f, 1f, 1f, 0f), 0.8f).SetEase(Ease.Linear))
			.Append(highlight.DOColor(Color.white, 0.8f).SetEase(Ease.Linear))
			.PrependInterval(0.1f)
			.SetLoops(-1);
		} else {
			if (_highlightSq != null) {
				_highlightSq.Kill();
			}
			highlight.gameObject.SetActive(false);
		}
	}
}
