/*
 * Level-complete window that commits the level reward and then animates it into the HUD. SetData
 * must run before OpenWindow, because OpenWindow records the old coin and star totals, applies the
 * reward through CompleteMatch3Level and saves, while the HUD keeps showing the old totals.
 * PlayAnimationsRoutine then counts coins over, flies coin and key sprites to HUD anchors and
 * finally shows the new star total. ButtonContinueAction can cut this short and leads either to a
 * booster-unlocked popup or straight out of the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Assets.Scripts.Core;
using Facebook.Unity;

public class UILevelCompleteWindow : UIBaseWindow
{
	public TMP_Text LevelNum;
	public TMP_Text Bonus1Count;
	public TMP_Text Bonus2Count;
	public TMP_Text Bonus3Count;
	public TMP_Text CoinsCount;
	public Transform CoinPoint;
	public Transform KeyPoint;
	public Image KeyObject;
	public GameObject CoinPrefab;
	public GameObject KeyPrefab;
	int _oldCoinsCount;
	int _oldStarsCount;
	int _coinsCount;
	int _starsCount;
	bool _applyProgress;
	List<Tween> _startedTweens;
	public UILevelCompleteWindow()
	{
	}
	public override void OpenWindow()
	{
		base.OpenWindow();
		_applyProgress = true;
		_oldCoinsCount = GameController.Instance.GetCoins();
		_oldStarsCount = GameController.Instance.GetStars();
		HUDController.Instance.coinsCountTextElement.text = _oldCoinsCount.ToString();
		HUDController.Instance.starsCounterTextElement.text = _oldStarsCount.ToString();
		// The lock is released at the end of PlayAnimationsRoutine or by ButtonContinueAction,
		// whichever comes first.
		HUDController.LockUpdateProgress(true);
		GameController.Instance.CompleteMatch3Level(_starsCount, _coinsCount);
		StorageController.Instance.SaveAll(true);
        HUDController.HideHUD();
		HUDController.ShowInventory();
		HUDController.ShowAlice(true);
		HUDController.DisableButtons();
		
		Match3Engine.AudioAssistant.FadeMusic(4f, 0.5f, 4f);
		Match3Engine.AudioAssistant.Shot("YouWin");
		if (AudioManager.HasInstance) {
			AudioManager.Instance.PlayDefaultUISound(AudioClipType.GirlJoy);
		}

		StartCoroutine(PlayAnimationsRoutine());
	}
	public override void TryCloseWindowByEscapeButton()
	{
		ButtonContinueAction();
	}
	IEnumerator PlayAnimationsRoutine()
	{
		int flyCount = 25;
		var oldCoins = _oldCoinsCount;
		var newCoins = _oldCoinsCount + _coinsCount;
		var wait = new WaitForSeconds(0.1f);
		float duration = flyCount * 0.1f;
		_startedTweens = new List<Tween>();
		// Timeline: the window's coin label counts down from the reward to 0 starting at 1.5 s,
		// coins fly one every 0.1 s from 1.5 s, and the HUD coin label counts up from the old to
		// the new total starting at 2.5 s, each over 25 × 0.1 = 2.5 s.
		_startedTweens.Add(DOTween.To(() => { return oldCoins; }, (x => { HUDController.Instance.coinsCountTextElement.text = x.ToString(); }), newCoins, duration).SetEase(Ease.Linear).SetDelay(2.5f));
		_startedTweens.Add(DOTween.To(() => { return _coinsCount; }, (x => { CoinsCount.text = x.ToString(); }), 0, duration).SetEase(Ease.Linear).SetDelay(1.5f));
		yield return new WaitForSeconds(1.5f);
		Vector3 pos = HUDController.Instance.CoinsDestPoint.position;
		// Maps the screen's long-to-short side ratio onto 0..1, clamped: 4:3 (1.333) gives 0 and
		// 16:9 (1.778) or wider gives 1, so coins start at a scale of 1 to 1.1.
		float coinScaleCoef = Mathf.InverseLerp(1.333f, 1.778f, Mathf.Max((float)Screen.width, (float)Screen.height) / Mathf.Min((float)Screen.width, (float)Screen.height));
		for (int i = 0; i < flyCount; i++) {
			GameObject newCoin = Instantiate(CoinPrefab, null, false) as GameObject;
			newCoin.transform.position = CoinPoint.position;
			newCoin.transform.localScale = Vector3.one * (1f + (0.1f * coinScaleCoef));
			float moveDuration = Random.Range(0.9f, 1f);
			_startedTweens.Add(newCoin.transform.DOMoveX(pos.x, moveDuration * 0.8f));
			_startedTweens.Add(newCoin.transform.DOMoveY(pos.y, moveDuration));
			_startedTweens.Add(newCoin.transform.DOScale(1.1f + (0.4f * coinScaleCoef), moveDuration));
			Destroy(newCoin.gameObject, moveDuration);
			Match3Engine.AudioAssistant.Shot("CoinsAdd");
			yield return wait;
		}
		GameObject newKey = Instantiate(KeyPrefab, null, false) as GameObject;
		var seq = DOTween.Sequence();
		newKey.transform.position = KeyPoint.position;
		newKey.transform.localScale = Vector3.one * (0.5f + (0.3f * coinScaleCoef));
		seq.Append(newKey.transform.DOScale((0.6f + (0.4f * coinScaleCoef)), 0.5f));
		seq.Append(newKey.transform.DOMoveX(HUDController.Instance.KeysDestPoint.position.x, 0.8f));
		seq.Join(newKey.transform.DOMoveY(HUDController.Instance.KeysDestPoint.position.y, 1f));
		_startedTweens.Add(seq);
		KeyObject.color = Color.clear;
		Destroy(newKey, seq.Duration());
		Match3Engine.AudioAssistant.Shot("GetCoin", seq.Duration());
		// The key sequence lasts 0.5 + 1 = 1.5 s, since the X and Y moves run together and Y is
		// longer, so the star total appears 0.1 s before it ends.
		yield return new WaitForSeconds(seq.Duration() - 0.1f);
		HUDController.Instance.starsCounterTextElement.text = (_oldStarsCount + _starsCount).ToString();
		HUDController.LockUpdateProgress(false);
	}
	public override void CloseWindow()
	{
		base.CloseWindow();
	}
	public void SetData(int levelNum, int bonus1count, int bonus2count, int coins, bool timerLevel = false)
	{
		LevelNum.text = string.Format(Language.Get("PopupTitle.Level", "Match3"), levelNum);
		_coinsCount = coins;
		// Stars per completion are fixed at 1. On timer levels bonus2count goes to the Bonus3
		// label and the Bonus2 row is hidden, otherwise the reverse.
		_starsCount = 1;
		Bonus1Count.text = bonus1count.ToString();
		Bonus2Count.transform.parent.gameObject.SetActive(!timerLevel);
		Bonus3Count.transform.parent.gameObject.SetActive(timerLevel);
		if (timerLevel) {
			Bonus3Count.text = bonus2count.ToString();
		} else {
			Bonus2Count.text = bonus2count.ToString();
		}
		CoinsCount.text = coins.ToString();
	}
	public void ButtonContinueAction()
	{
		if (GameController.HasInstance) {
			HUDController.LockUpdateProgress(false);
			HUDController.Instance.coinsCountTextElement.text = GameController.Instance.GetCoins().ToString();
			HUDController.Instance.starsCounterTextElement.text = GameController.Instance.GetStars().ToString();
			// Stopping the routine and killing every recorded tween lets a mid-animation skip land
			// on the real totals written just above; coins already spawned still self-destruct on
			// their timers.
			StopAllCoroutines();
			if (_startedTweens != null) {
				foreach (var t in _startedTweens) {
					if (t != null) {
						t.Kill();
					}
				}
			}
			_startedTweens = null;
			BoosterType unlockedBooster;
			// A booster unlocked at the current level gets its popup first, and the level is quit
			// from that popup's callback; otherwise the level is quit at once.
			if (ResourceManager.GetGameSettings().IsNewBoosterUnlocked(GameController.Instance.GetMatch3Level(), out unlockedBooster)) {
				CloseWindow();
				Achievements.Instance.BoosterUnlocked(unlockedBooster);
				UIMainController
				.Instance
				.GetWindow<UIBoosterUnlockedWindow>("BoosterUnlocked")
				.SetData(unlockedBooster)
				.OpenPopup(LoadGarden);
			} else {
				GameController.Instance.QuitMatch3Level();
			}
		} else {
			GameController.Instance.QuitMatch3Level();
		}
	}
	void LoadGarden(PopupCallbackParameters obj)
	{
		GameController.Instance.QuitMatch3Level();
	}
}
