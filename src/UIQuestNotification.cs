/*
 * Slides a quest notification, with icon and localized title, in from a top corner of its parent.
 * It holds there for a given number of seconds, slides back out and then deactivates its
 * GameObject. ShowNotification picks the side. Only the right-side path also plays the game UI
 * notifications panel animation on show and hide. _tweener holds the latest slide tween.
 */
using Assets.Scripts.Quests;
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIQuestNotification : MonoBehaviour
{
	public Image questIconImage;

	public TMP_Text textElement;

	public Vector2 rightActivePosition;

	public Vector2 rightHiddenPosition;

	public Vector2 leftActivePosition;

	public Vector2 leftHiddenPosition;

	public RectTransform elementRectTransform;

	/// <summary>
	/// Seconds for each slide in or out. The hold time comes from ShowNotification's duration
	/// instead.
	/// </summary>
	public float animDuration;

	private Tweener _tweener;

	private float _duration;

	public void ShowNotification(Quest quest, float duration, bool right)
	{
		base.gameObject.SetActive(true);
		questIconImage.sprite = MonoSingleton<AssetBundlesLoader>.Instance.GetResourceAsset<Sprite>("commonresources", "UI/QuestIcons", quest.GetQuestIconName(), "png");
		textElement.text = Language.Get($"{quest.Id}.Title", "Quests");
		_duration = duration;
		if (right)
		{
			ShowNotificationRight();
		}
		else
		{
			ShowNotificationLeft();
		}
	}

	public bool IsTweenerPlaying()
	{
		// False until a slide tween has been created.
		if (_tweener != null)
		{
			return TweenExtensions.IsPlaying(_tweener);
		}
		return false;
	}

	private void ShowNotificationRight()
	{
		// Anchors at (1,1) pin the element to the parent's top-right corner, so the positions are
		// offsets from there. The left side uses (0,1), the top-left corner.
		elementRectTransform.anchorMin = Vector2.one;
		elementRectTransform.anchorMax = Vector2.one;
		elementRectTransform.anchoredPosition = rightHiddenPosition;
		_tweener = DOTween.To(() => elementRectTransform.anchoredPosition, delegate(Vector2 v2)
		{
			elementRectTransform.anchoredPosition = v2;
		}, rightActivePosition, animDuration);
		TweenSettingsExtensions.OnComplete(_tweener, delegate
		{
			// Hiding waits _duration seconds after the slide-in ends, so the element is on screen
			// for about twice animDuration plus duration.
			StartCoroutine(HideNotificationRightCoroutine());
		});
		UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").notificationsPanel.PlayElementAnimation(show: true);
	}

	private void ShowNotificationLeft()
	{
		elementRectTransform.anchorMin = Vector2.up;
		elementRectTransform.anchorMax = Vector2.up;
		elementRectTransform.anchoredPosition = leftHiddenPosition;
		_tweener = DOTween.To(() => elementRectTransform.anchoredPosition, delegate(Vector2 v2)
		{
			elementRectTransform.anchoredPosition = v2;
		}, leftActivePosition, animDuration);
		TweenSettingsExtensions.OnComplete(_tweener, delegate
		{
			StartCoroutine(HideNotificationLeftCoroutine());
		});
	}

	private IEnumerator HideNotificationRightCoroutine()
	{
		yield return new WaitForSeconds(_duration);
		HideNotificationRight();
	}

	private IEnumerator HideNotificationLeftCoroutine()
	{
		yield return new WaitForSeconds(_duration);
		HideNotificationLeft();
	}

	private void HideNotificationRight()
	{
		_tweener = DOTween.To(() => elementRectTransform.anchoredPosition, delegate(Vector2 v2)
		{
			elementRectTransform.anchoredPosition = v2;
		}, rightHiddenPosition, animDuration);
		// The GameObject is deactivated only after the slide-out finishes.
		TweenSettingsExtensions.OnComplete(_tweener, SetGameObjectNotActive);
		UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").notificationsPanel.PlayElementAnimation(show: false);
	}

	private void HideNotificationLeft()
	{
		_tweener = DOTween.To(() => elementRectTransform.anchoredPosition, delegate(Vector2 v2)
		{
			elementRectTransform.anchoredPosition = v2;
		}, leftHiddenPosition, animDuration);
		TweenSettingsExtensions.OnComplete(_tweener, SetGameObjectNotActive);
	}

	private void SetGameObjectNotActive()
	{
		base.gameObject.SetActive(false);
	}
}
