/*
 * Shows a horizontally scrolling bank window. The first panels are special offers, picked once per
 * offer location, and the last panel is the coin bank. CreateOffersLayout rebuilds the panel list
 * and counts it in _offersCount, which every index, arrow, dot and tab calculation relies on.
 * Panels are moved to a pool root instead of being destroyed, so later rebuilds reuse them. The
 * current panel is derived from the container's anchored X position, and the arrows, bottom dots,
 * top tabs and focus requests all move that position through SetCurrentIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Assets.Scripts.Core;


public class UIBankPopup : UIPopupWindow
{
    public HorizontalLayoutGroup OffersContainer;
    public ScrollRect OffersScroll;
    public UIProductsContainer BankWindow;
    public Toggle BottomPointToggle;
    public Toggle ButtonBankToggle;
    public Toggle ButtonSalesToggle;
    public ToggleGroup BottomPointsToggleGroup;
    public Button ArrLeft;
    public Button ArrRight;

    [SerializeField]
    private GameObject _goRestorePurchasesButton;

    [SerializeField]
    private RectTransform _poolRoot;

    [SerializeField]
    private TMP_Text _coinsText;

    [SerializeField]
    private Toggle[] _bottomPointToggleList;

    /// <summary>
    /// Number of panels in the container, bank panel included. It is reset by
    /// RemoveOldElementsToPool and incremented once per panel added.
    /// </summary>
    private int _offersCount = 0;
    [SerializeField]
    private int _duration = 1;

    /// <summary>
    /// Offer panels in their on-screen order, so a list position is also a scroll index. The bank
    /// panel is never in this list.
    /// </summary>
    private List<UINewBankOfferElement> OfferPanels = new List<UINewBankOfferElement>();
    /// <summary>
    /// Reusable offer panels, one per combination of element and location, kept alive across
    /// rebuilds.
    /// </summary>
    private Dictionary<string, UINewBankOfferElement> _poolElements = new Dictionary<string, UINewBankOfferElement>();

    private Transform BankPanel;
    private RectTransform _rectOf;
    private Tween _moveTween;

    /// <summary>
    /// Fetches the container's RectTransform on first use and caches it, so handlers called before
    /// Start still work.
    /// </summary>
    protected RectTransform rectOf
    {
        get
        {
            if (_rectOf == null)
            {
                _rectOf = OffersContainer.GetComponent<RectTransform>();
            }
            return _rectOf;
        }
    }

    #region Window

    public void OnRestorePurchasesButtonClick()
    {
        IapController.Instance.PaymentSystem.RestorePurchases();
    }

    /// <summary>
    /// GetCurrentIndex returns zero or a negative number because scrolling right moves the
    /// container left. Negating it gives the panel index that selects the matching bottom dot.
    /// </summary>
    public void OnRectValueChanged(Vector2 direction)
    {
        int totalValue = GetCurrentIndex();

        totalValue = Mathf.Clamp(-totalValue, 0, _offersCount);

        _bottomPointToggleList[totalValue].isOn = true;

        ActivateCurrentTopTab(totalValue);
        UpdateArrows();
    }

    public void OnToggleClick(int index)
    {
        SetCurrentIndex(index);
    }

    public void OnArrowButtonLeftClick()
    {
        // KillMoveTween runs first so a running animation stops pushing the container while the
        // target is read from its current position. SetCurrentIndex clamps a step past the first
        // panel back to 0.
        if (rectOf != null)
        {
            KillMoveTween();
            SetCurrentIndex(-GetCurrentIndex() - 1);
        }
    }

    public void OnArrowButtonRightClick()
    {
        if (rectOf != null)
        {
            KillMoveTween();
            // Stepping past the last panel is clamped to _offersCount - 1 inside SetCurrentIndex.
            SetCurrentIndex(-GetCurrentIndex() + 1);
        }
    }

    public void SetFocusOnOffer(SpecialOffer offer)
    {
        // The index is the offer's position in OfferPanels, so an offer that did not get a panel
        // returns -1 and focus is left unchanged.
        int index = GetIndexByOffer(offer);

        if (index == -1)
        {
            return;
        }

        // The jump is deferred to the end of the frame, so the position is computed after the
        // frame's layout pass rather than straight after the panels were reparented.
        StartCoroutine(DoOnNextFrame(() =>
        {
            SetCurrentIndex(index, false);
        }));
    }

    #endregion

    public void Start()
    {
        // The tab toggles react only when switched on; ActivateCurrentTopTab changes them without
        // notification, so scrolling does not re-trigger these listeners.
        ButtonBankToggle.onValueChanged.AddListener(OpenBankTab);
        ButtonSalesToggle.onValueChanged.AddListener(OpenFirstSaleTab);

        ArrLeft.onClick.AddListener(OnArrowButtonLeftClick);
        ArrRight.onClick.AddListener(OnArrowButtonRightClick);
        if (OffersContainer != null)
        {
            _rectOf = OffersContainer.GetComponent<RectTransform>();
        }
    }

    #region Window

    public void OpenWindowFocusedOnOffer(SpecialOffer targetOffer)
    {
        base.OpenWindow();

        // The target offer is passed in so that its location uses it instead of the controller's
        // default store offer, which gives it a panel SetFocusOnOffer can find.
        CreateOffersLayout(targetOffer);

        _goRestorePurchasesButton.SetActive(IapController.Instance.PaymentSystem.IsRestorePurchasesRequired());
        SetFocusOnOffer(targetOffer);

        CheckForFUE();
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        CreateOffersLayout();

        _goRestorePurchasesButton.SetActive(IapController.Instance.PaymentSystem.IsRestorePurchasesRequired());

        CheckForFUE();
    }

    public override void ReceiveUIEvents(UIEventsArgs args)
    {
        switch (args.eventType)
        {
            // A purchase or an expired offer can change which offers are available, so the whole
            // layout is rebuilt.
            case UIEventType.ProductPurchased:
            case UIEventType.OffersExpired:
            {
                CreateOffersLayout();
            }
            break;
            case UIEventType.BoosterPurchased:
                break;
            default:
                break;
        }
    }

    public override void OpenPopup(Action<PopupCallbackParameters> callback)
    {
        // If the IAP controller is missing or not yet initialized, the bank does not open. The
        // lost-connection popup receives the caller's callback and waits for initialization
        // instead.
        if (!IapController.HasInstance || !IapController.Instance.IsInitialized())
        {
            UIMainController.Instance.GetWindow<UILostConnectionPopup>("LostConnection").OpenPopupWaitForIAPInitialized(callback);
        }
        else
        {
            base.OpenPopup(callback);

            CheckForFUE();
        }
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        // Only closing is reported to the special offers controller here; opening this window does
        // not report a state change.
        GameController.Instance.SpecialOffers.ReportSpecialOfferWindowStateChange(false);
    }

    public void CloseWindowAction()
    {
        CloseWindow(new PopupCallbackParameters());
    }

    #endregion

    private void OpenBankTab(bool arg0)
    {
        if (arg0)
            SetFocusOnBank();
    }

    private void OpenFirstSaleTab(bool arg0)
    {
        if (arg0)
            SetFocusOnFirstOffer();
    }

    private void SetFocusOnBank()
    {
        // The bank panel is always added last, so its index is _offersCount - 1. With a single
        // panel there is nothing to scroll to.
        int bankIndex = _offersCount > 1 ? _offersCount - 1 : -1;

        if (bankIndex == -1)
        {
            return;
        }

        StartCoroutine(DoOnNextFrame(() =>
        {
            SetCurrentIndex(bankIndex, false);
        }));
    }

    private void SetFocusOnFirstOffer()
    {
        int firstIndex = 0;

        StartCoroutine(DoOnNextFrame(() =>
        {
            SetCurrentIndex(firstIndex, false);
        }));
    }

    private void CreateOffersLayout(SpecialOffer targetOffer = null)
    {
        // Order matters: the position is reset to X 0 and the old panels are pooled before the
        // count is rebuilt. The dots, tabs and arrows are refreshed only after the offer and bank
        // panels have been counted.
        ResetLayoutGroupPosition();
        RemoveOldElementsToPool();

        GetOffers(targetOffer);
        CreateBankPanel();
        UpdateTogglePoints();
        UpdateTopTabsButtons();
        UpdateArrows();
    }

    private void CheckForFUE()
    {
        string key = "open_bank";
        // The tutorial appears only while the IAPHistory flag is false and there is something to
        // scroll through. This method does not set the flag.
        if (!StorageController.Instance.IAPHistory.IsBankFUEShowed && _offersCount > 1)
        {
            UIGameFUEWindow fue = UIMainController.Instance.GetWindow<UIGameFUEWindow>("GameFUE");
            if (fue != null)
            {
                fue.OpenWindow();
                fue.LoadFUE(key);
            }
        }
    }
    private void UpdateArrows()
    {
        // Example with 3 panels: at index 0 only the right arrow shows, at index 2 only the left
        // arrow. With one panel neither arrow shows.
        ArrLeft.gameObject.SetActive(_offersCount > 1 && -GetCurrentIndex() >= 1);

        ArrRight.gameObject.SetActive(_offersCount > 1 && -GetCurrentIndex() != _offersCount - 1);
    }

    private void ResetLayoutGroupPosition()
    {
        // Only X is reset, so the first panel is in view; the container's vertical position is
        // kept.
        if (rectOf != null)
            rectOf.anchoredPosition = new Vector2(0, rectOf.anchoredPosition.y);
    }

    private void ClearToggles()
    {
        int count = BottomPointsToggleGroup.transform.childCount;

        for (int i = 0; i < count; i++)
        {
            Destroy(BottomPointsToggleGroup.transform.GetChild(i).gameObject);
        }
    }

    private void RemoveOldElementsToPool()
    {
        _offersCount = 0;

        foreach (var item in OfferPanels)
        {
            // worldPositionStays is false, so the pooled panel takes local coordinates under
            // _poolRoot. It is reused later through _poolElements.
            item.transform.SetParent(_poolRoot, false);
        }

        OfferPanels.Clear();

        if (BankPanel != null)
        {
            BankPanel.transform.SetParent(_poolRoot, false);
        }
    }

    private void GetOffers(SpecialOffer targetOffer = null)
    {
        // Up to three offer panels, added in this order: Default, BankCoins, BankBoosters.
        UpdateOfferElement(SpecialOfferLocation.Default, targetOffer);
        UpdateOfferElement(SpecialOfferLocation.BankCoins, targetOffer);
        UpdateOfferElement(SpecialOfferLocation.BankBoosters, targetOffer);
    }

    private void CreateBankPanel()
    {
        // The bank panel is instantiated once and kept; on later rebuilds it is only reparented
        // and its contents refreshed.
        if (BankPanel == null)
        {
            var offer = Instantiate(BankWindow);
            offer.transform.SetParent(OffersContainer.transform, false);
            BankPanel = offer.transform;
            offer.UpdateContainer();
        }
        else
        {
            BankPanel.SetParent(OffersContainer.transform, false);
            BankPanel.GetComponent<UIProductsContainer>().UpdateContainer();
        }

        _offersCount++;
    }

    private void UpdateTogglePoints()
    {
        for (int i = 0; i < _bottomPointToggleList.Length; i++)
        {
            // Example: with 3 panels and 5 dots, dots 0 to 2 show and 3 to 4 are hidden. With one
            // panel every dot is hidden.
            _bottomPointToggleList[i].gameObject.SetActive(_offersCount > 1 && i < _offersCount);
        }
    }

    private void UpdateTopTabsButtons()
    {
        ButtonSalesToggle.gameObject.SetActive(_offersCount > 1);
    }

    private void ActivateCurrentTopTab(int curIndx)
    {
        // The bank tab is on only at the last index, and the sales tab is on for every earlier
        // index. Both use SetIsOnWithoutNotify so OpenBankTab and OpenFirstSaleTab do not scroll
        // the view back.
        ButtonBankToggle.SetIsOnWithoutNotify(curIndx == _offersCount - 1);
        ButtonSalesToggle.SetIsOnWithoutNotify(curIndx >= 0 && curIndx < _offersCount - 1);
    }

    private void UpdateOfferElement(SpecialOfferLocation location, SpecialOffer offer = null)
    {
        var specOffersController = GameController.Instance.SpecialOffers;

        // The target offer is used only if it may appear at this location; otherwise the
        // controller supplies that location's store offer, which may be null and leaves the
        // location without a panel.
        if (offer == null || !offer.IsAvailableOnLocation(location))
        {
            offer = specOffersController.GetStoreSpecialOfferByLocation(location);
        }

        UINewBankOfferElement element = offer != null
            ? GetOfferElement(location, offer, specOffersController.GetSpecialOfferSO(offer))
            : null;

        if (element != null)
        {
            // The Contains check keeps a pooled element from being added or counted twice. It is
            // re-initialized either way, so its contents follow the current offer.
            if (!OfferPanels.Contains(element))
            {
                OfferPanels.Add(element);
                element.transform.SetParent(OffersContainer.transform, false);
                _offersCount++;
            }
            element.Initialize(offer, specOffersController.GetSpecialOfferSO(offer));
        }

    }

    private UINewBankOfferElement GetOfferElement(SpecialOfferLocation location, SpecialOffer offer, SpecialOfferSO offerSO)
    {
        UINewBankOfferElement newElement = null;
        // The key joins the SO's newBankElement value with the location name, so the same element
        // type at two locations gets two separate instances.
        var key = offerSO.newBankElement + location.ToString();
        if (_poolElements.ContainsKey(key))
        {
            newElement = _poolElements[key];
        }
        else
        {
            newElement = offerSO.GetNewBankOfferElement();
            _poolElements.Add(key, newElement);
        }

        return newElement;
    }

    private int GetIndexByOffer(SpecialOffer offer)
    {
        int index = 0;
        foreach (var item in OfferPanels)
        {
            // Offers are compared by reference with each panel's SpecialOffer.
            if (offer == item.SpecialOffer)
                return index;

            index++;
        }

        return -1;
    }

    private void Update()
    {
        // The coin balance is rewritten every frame, so it follows purchases made while the window
        // is open.
        _coinsText.text = GameController.Instance.GetCoins().ToString();
    }

    private void KillMoveTween()
    {
        if (_moveTween != null)
        {
            _moveTween.Kill();
            _moveTween = null;
        }
    }

    private void CalculatePosition(int dir)
    {
        var sizeElem = rectOf.sizeDelta.x / (_offersCount - 1);

        float position = Mathf.Clamp(Mathf.RoundToInt((rectOf.anchoredPosition.x + sizeElem * dir) / sizeElem), -_offersCount + 1, 0) * sizeElem;

        _moveTween = rectOf.DOAnchorPosX(position, _duration, true);
    }

    private int GetCurrentIndex()
    {
        // The step width is the container width divided by the number of gaps between panels.
        // Example: width 2000 with 3 panels gives 1000, and X -1000 rounds to -1, meaning panel 1.
        var sizeElem = rectOf.sizeDelta.x / (_offersCount - 1);

        return _offersCount > 1 ? Mathf.RoundToInt(rectOf.anchoredPosition.x / sizeElem) : 0;
    }

    private void SetCurrentIndex(int index, bool animate = true)
    {
        var sizeElem = rectOf.sizeDelta.x / (_offersCount - 1);

        // The index is clamped to the valid panels before being turned into a non-positive X.
        // Example: index 2 with a step of 1000 gives X -2000.
        index = Mathf.Clamp(index, 0, _offersCount - 1);

        float position = -index * sizeElem;

        if (animate)
        {
            // The tween is stored so the arrow handlers can kill it. The snapping argument is
            // true, and _duration is in seconds.
            _moveTween = rectOf.DOAnchorPosX(position, _duration, true);
        }
        else
        {
            rectOf.anchoredPosition = new Vector2(position, rectOf.anchoredPosition.y);
        }
    }

    private IEnumerator DoOnNextFrame(System.Action action)
    {
        // WaitForEndOfFrame resumes at the end of the current frame after rendering, not on the
        // next frame's Update.
        yield return new WaitForEndOfFrame();
        action.Invoke();
    }
}
