/*
 * Shows one quest group as an element of the quest journal. SetQuestGroup stores the group and the
 * journal window, then UpdateCurrentQuest takes the group's available quest and loads its icon,
 * title, star price and stage progress before refreshing the controls. The button handlers spend
 * stars to start a quest, skip a running timer or complete a built quest. Each animation blocks
 * journal input for this group with BlockInputByQuest and unlocks it in that tween's completion
 * callback.
 */
using Assets.Scripts.Quests;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIQuestElement : MonoBehaviour, IPoolableObject
{
	public Image questImage;
	public TMP_Text questTitle;
	public Button ButtonComplete;
	public GameObject goCompleteButton;
	public TMP_Text questButtonTextElement;
	public GameObject goFinishZeroQuest;
	public GameObject goFinishButton;
	public GameObject goFinishUsingCoinsButton;
	public TMP_Text finishUsingCoinsButtonTextElement;
	public GameObject goTimer;
	public TMP_Text timerTextElement;
	/// <summary>
	/// Calls UpdateTimer repeatedly while a Building quest's timer is active, and is stopped when
	/// the element shows an Available quest that has a timer.
	/// </summary>
	public UIUpdater timerUpdater;
	public GameObject goStages;
	public Slider stagesSlider;
	public TMP_Text stagesTextElement;
	public Transform checkMark;
	public Transform buttonPanel;
	public Transform checkMarkTarget;
	public Transform KeyIcon;
	public Transform FlyingKey;
	/// <summary>
	/// World-space points the flying key passes between its start point and KeyIcon.
	/// </summary>
	public Transform[] KeyWaypoints;
	/// <summary>
	/// Local-space points the check mark passes before it reaches checkMarkTarget.
	/// </summary>
	public Transform[] CheckMarkWaypoints;

	public Image QuestBackImage;

	/// <summary>
	/// Applied to QuestBackImage only for event quests.
	/// </summary>
	public Color32 backColor;

	/// <summary>
	/// Star cost of the current quest, copied in SetQuest. It is used for the affordability check
	/// and for the "-N" label in the start animation.
	/// </summary>
	private int _priceStars;

	private QuestGroup _questGroup;

	private Quest _quest;

	private UIQuestJournalWindow _journal;

	/// <summary>
	/// Must run before the other methods, because the handlers and animations read _journal and
	/// _questGroup directly.
	/// </summary>
	public void SetQuestGroup(QuestGroup questGroup)
	{
		_journal = UIMainController.Instance.GetWindow<UIQuestJournalWindow>("Journal");
		_questGroup = questGroup;
		UpdateCurrentQuest();
	}

	public QuestGroup GetQuestGroup()
	{
		return _questGroup;
	}

	public string GetQuestGroupId()
	{
		return _questGroup.GroupId;
	}

	/// <summary>
	/// Reassigns the quest only when the group's available quest has changed, so the icon and stage
	/// progress load once per quest. Buttons, title and background refresh on every call.
	/// </summary>
	public void UpdateCurrentQuest()
	{
		Quest availableQuest = _questGroup.GetAvalailableQuest();
		if (_quest != availableQuest)
		{
			SetQuest(availableQuest);
		}
		UpdateElement();
	}

	public void OnButtonCompleteClick()
	{
		int stars = MonoSingleton<GameController>.Instance.GetStars();
		// The price is checked against the current star count first. If TrySubstractStars still
		// fails, nothing happens and no message is shown.
		if (_priceStars <= stars)
		{
			if (MonoSingleton<GameController>.Instance.TrySubstractStars(_priceStars))
			{
				// A quest that is not the last one starts at once and the journal closes. The
				// group's last untimed quest first plays the key animation, with input blocked,
				// and starts only in its callback.
				if (!ShouldHideQuestElement())
				{
					_quest.Start();
					_journal.UnlockInputByQuest(_questGroup);
					_journal.SwitchWindow(string.Empty);
				}
				else
				{
					_journal.BlockInputByQuest(_questGroup);
					PlayStartQuestAnimation(delegate
					{
						_journal.UnlockInputByQuest(_questGroup);
						_journal.SwitchWindow(string.Empty);
						_quest.Start();
					});
				}
			}
		}
		else
		{
			// Without enough stars, the NotEnoughKeys child window of the game UI opens instead.
			UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").SwitchChildWindow("NotEnoughKeys");
		}
	}

	public void OnSpeedUpButtonClick()
	{
		// If SkipTimer returns true, only the view needs refreshing. Otherwise the bank popup
		// opens with an empty callback.
		bool timerSkipped = _quest.SkipTimer();
		if (timerSkipped)
		{
			UpdateElement();
			return;
		}
		UIBankPopup bankPopup = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
		bankPopup.OpenPopup(delegate
		{
		});
	}

	public void OnButtonFinishClick()
	{
		UIMainController.Instance.GetWindow("Journal").SwitchWindow(string.Empty);
		_quest.Complete();
	}

	/// <summary>
	/// Stage progress and the icon are not refreshed here; they change only through SetQuest.
	/// </summary>
	public void UpdateElement()
	{
		UpdateButtons();
		UpdateTexts();
		UpdateBackImage();
	}

	public void UpdateTexts()
	{
		if (_quest != null)
		{
			questTitle.text = Language.Get($"{_quest.Id}.Title", "Quests");
		}
	}

	/// <summary>
	/// Only sets the colour for event quests. Nothing here restores it for non-event ones.
	/// </summary>
	public void UpdateBackImage()
	{
		if (IsEventQuest())
		{
			QuestBackImage.color = backColor;
		}
	}

	/// <summary>
	/// True only for an untimed quest at the group's last stage. With 5 guests and 4 completed, 4
	/// &lt; 4 fails and it returns true; with 3 completed it returns false. Any DurationTotal above
	/// 0 returns false.
	/// </summary>
	private bool ShouldHideQuestElement()
	{
		if (_quest.DurationTotal > 0)
		{
			return false;
		}
		int guestsCount = _questGroup.GetGuestsCount();
		int completedQuestsCount = _questGroup.GetCompletedQuestsCount();
		if (completedQuestsCount < guestsCount - 1)
		{
			return false;
		}
		return true;
	}

	private void SetQuest(Quest quest)
	{
		_quest = quest;
		base.gameObject.name = quest.Id;
		// Loads the icon from the commonresources bundle, using the quest's icon name under
		// UI/QuestIcons.
		Sprite resourceAsset = MonoSingleton<AssetBundlesLoader>.Instance.GetResourceAsset<Sprite>("commonresources", "UI/QuestIcons", quest.GetQuestIconName(), "png");
		questImage.sprite = resourceAsset;
		UpdateTexts();
		_priceStars = quest.PriceStars;
		questButtonTextElement.text = _priceStars.ToString();
		UpdateStages();
	}

	private void UpdateButtons()
	{
		// Only the Available and Building states change the controls. Any other status leaves them
		// as they were.
		switch (_quest.Status)
		{
		case Quest.State.Available:
		{
			bool withTimer = IsQuestWithTimer();
			// A price above 0 shows the paid start button; a price of 0 shows the free one
			// instead.
			goCompleteButton.SetActive(_quest.PriceStars > 0);
			goFinishZeroQuest.SetActive(_quest.PriceStars == 0);
			goFinishButton.SetActive(false);
			goFinishUsingCoinsButton.SetActive(false);
			goTimer.SetActive(withTimer);
			if (withTimer)
			{
				// Stops any running countdown and shows the quest's full Duration as static text.
				timerUpdater.StopUpdater();
				int questFullTime = GetQuestFullTime();
				timerTextElement.text = TextUtils.SecondsToText(questFullTime);
			}
			break;
		}
		case Quest.State.Building:
		{
			bool inProgress = IsQuestInProgress();
			goCompleteButton.SetActive(false);
			goFinishZeroQuest.SetActive(false);
			// While the timer runs, the coin-skip button and a live countdown are shown. Once it
			// stops, the plain finish button replaces them.
			goFinishButton.SetActive(!inProgress);
			goFinishUsingCoinsButton.SetActive(inProgress);
			goTimer.SetActive(inProgress);
			if (inProgress)
			{
				timerUpdater.StartUpdater(UpdateTimer);
			}
			break;
		}
		}
	}

	private void UpdateStages()
	{
		// The stage bar is hidden for single-quest groups. Otherwise it shows completed over
		// total, for example "2 / 5" with the slider at 2 out of a max of 5.
		bool showStages = !_questGroup.IsSingleQuestGroup();
		goStages.SetActive(showStages);
		if (showStages)
		{
			int completedQuestsCount = _questGroup.GetCompletedQuestsCount();
			int guestsCount = _questGroup.GetGuestsCount();
			stagesSlider.maxValue = guestsCount;
			stagesSlider.value = completedQuestsCount;
			stagesTextElement.text = $"{completedQuestsCount} / {guestsCount}";
		}
	}

	private bool IsQuestWithTimer()
	{
		return _quest.Duration > 0;
	}

	private bool IsQuestInProgress()
	{
		return _quest.TimerActive;
	}

	private bool IsEventQuest()
	{
		return _quest.EventsQuest;
	}

	private int GetQuestFullTime()
	{
		return _quest.Duration;
	}

	private int GetSecondsLeft()
	{
		return _quest.GetRemainingTime();
	}

	private int GetSkipPrice()
	{
		return _quest.GetSkipPrice();
	}

	/// <summary>
	/// Tick callback of timerUpdater. Once the timer is no longer active, it falls back to a full
	/// UpdateElement, which shows the finish button. Otherwise each tick refreshes the remaining
	/// time and the current skip price.
	/// </summary>
	private void UpdateTimer()
	{
		if (!IsQuestInProgress())
		{
			UpdateElement();
			return;
		}
		int secondsLeft = GetSecondsLeft();
		string text = TextUtils.SecondsToText(secondsLeft);
		timerTextElement.text = text;
		int skipPrice = GetSkipPrice();
		finishUsingCoinsButtonTextElement.text = skipPrice.ToString();
	}

	public void PlaySpawnAnimation()
	{
		_journal.BlockInputByQuest(_questGroup);
		// Starts at zero scale so the spawn tween grows the element. Input stays blocked until
		// that tween completes.
		base.transform.localScale = Vector3.zero;
		DOTweenAnimation spawnAnimation = base.GetComponents<DOTweenAnimation>().FirstOrDefault((DOTweenAnimation o) => o.id == "spawn");
		TweenExtensions.Play(TweenSettingsExtensions.OnComplete(spawnAnimation.tween, delegate
		{
			_journal.UnlockInputByQuest(_questGroup);
		}));
		MonoSingleton<AudioManager>.Instance.PlayUISound("ui_task");
	}

	public void PlayStartQuestAnimation(System.Action onCompleted)
	{
		UIGameWindow gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
		// The key starts where the game UI's star animation ends. It flies through that point,
		// then KeyWaypoints, then KeyIcon's position, along a 0.35 second Catmull-Rom path.
		Vector3 position = gameWindow.StarAnimationEndPoint.position;
		FlyingKey.position = position;
		DOTweenAnimation flyingKeyAnimation = FlyingKey.GetComponent<DOTweenAnimation>();
		DOTweenAnimation pressDownAnimation = buttonPanel.GetComponents<DOTweenAnimation>().FirstOrDefault((DOTweenAnimation o) => o.id == "select");
		DOTweenAnimation keyIconAnimation = KeyIcon.GetComponent<DOTweenAnimation>();
		DOTweenAnimation keyAnimation = GetComponents<DOTweenAnimation>().FirstOrDefault((DOTweenAnimation o) => o.id == "select");
		List<Vector3> waypoints = KeyWaypoints.Select((Transform point) => point.position).ToList();
		waypoints.Add(KeyIcon.position);
		waypoints.Insert(0, position);
		TweenerCore<Vector3, Path, PathOptions> keyPathTween = FlyingKey.DOPath(waypoints.ToArray(), 0.35f, PathType.CatmullRom);
		TweenSettingsExtensions.OnComplete(keyPathTween, delegate
		{
			FlyingKey.gameObject.SetActive(false);
		});
		// After the button press-down, the price label becomes "-3" for a price of 3. KeyIcon is
		// then moved to the button panel's parent and set to zero scale before its own tween
		// plays.
		pressDownAnimation.onComplete.AddListener(delegate
		{
			questButtonTextElement.text = "-" + _priceStars;
			KeyIcon.SetParent(buttonPanel.parent);
			KeyIcon.localScale = Vector3.zero;
		});
		// The tweens play one after another: key appear, path flight, panel press-down, key icon,
		// element select. onCompleted runs only after the last one.
		TweenExtensions.Play(TweenSettingsExtensions.OnComplete(DOTween.Sequence().Append(flyingKeyAnimation.tween).Append(keyPathTween)
			.Append(pressDownAnimation.tween)
			.Append(keyIconAnimation.tween)
			.Append(keyAnimation.tween), delegate
			{
				onCompleted();
			}));
		MonoSingleton<AudioManager>.Instance.PlayUISound("ui_task_get");
	}

	public void DestroyItem()
	{
		_journal.BlockInputByQuest(_questGroup);
		// Scales are reset to one so the close tweens start from full size.
		base.transform.localScale = Vector3.one;
		buttonPanel.localScale = Vector3.one;
		DOTweenAnimation panelCloseAnimation = buttonPanel.GetComponents<DOTweenAnimation>().FirstOrDefault((DOTweenAnimation o) => o.id == "close");
		DOTweenAnimation closeAnimation = GetComponents<DOTweenAnimation>().FirstOrDefault((DOTweenAnimation o) => o.id == "close");
		DOTweenAnimation checkMarkOpenAnimation = checkMark.GetComponents<DOTweenAnimation>().FirstOrDefault((DOTweenAnimation o) => o.id == "open");
		DOTweenAnimation checkMarkCloseAnimation = checkMark.GetComponents<DOTweenAnimation>().FirstOrDefault((DOTweenAnimation o) => o.id == "close");
		List<Vector3> waypoints = CheckMarkWaypoints.Select((Transform point) => point.localPosition).ToList();
		// checkMarkTarget is moved to the journal's giftLights world position. Its localPosition
		// then becomes the last point of the check mark's local path.
		Vector3 position = _journal.giftLights.position;
		checkMarkTarget.transform.position = position;
		Vector3 localPosition = checkMarkTarget.localPosition;
		waypoints.Add(localPosition);
		PathType path = PathType.CatmullRom;
		TweenerCore<Vector3, Path, PathOptions> t = checkMark.DOLocalPath(waypoints.ToArray(), 0.35f, path);
		// Order: the panel closes, the check mark appears, flies to the target and closes, then
		// the element closes. The GameObject is destroyed before input is unlocked.
		TweenExtensions.Play(TweenSettingsExtensions.OnComplete(DOTween.Sequence().Append(panelCloseAnimation.tween).Append(checkMarkOpenAnimation.tween)
			.Append(t)
			.Append(checkMarkCloseAnimation.tween)
			.Append(closeAnimation.tween), delegate
			{
				UnityEngine.Object.Destroy(base.gameObject);
				_journal.UnlockInputByQuest(_questGroup);
			}));
		MonoSingleton<AudioManager>.Instance.PlayUISound("ui_task");
	}

	/// <summary>
	/// Reset and InitPool have empty bodies, so pooling resets none of this element's state.
	/// </summary>
	public void Reset()
	{
	}

	public void InitPool()
	{
	}
}
