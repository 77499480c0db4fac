/*
 * Turns Unity pointer events into click and long-press callbacks for subclasses. OnPointerDown
 * records the time and, when handlePressEvent is set, starts a coroutine that reports the elapsed
 * press time to OnPress every frame. The press ends when maxPressDuration passes or the pointer
 * lifts, and either way OnBreakPress is called. OnPointerClick fires OnClick only for releases
 * that are not drags and come sooner than maxClickDuration after the down. Downs with more than
 * one touch are ignored, and so is press reporting during those frames. Subclasses supply the
 * three callbacks and the way interaction is switched on and off.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class UserInputPopupParameters
{
    public string Text { get; set; }
    public int CharacterLimit { get; set; }
    public string InitialValue { get; set; }
}

public abstract class BaseInteractableGameobject : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEventsHandler
{
    public float maxClickDuration = 0.5f;
    public bool handlePressEvent = false;
    public float maxPressDuration = 2f;

    private float _lastPointerDownTime = 0;
    private float _pressStartTime = 0;
    private PointerEventData _pressPointerData;
    private IEnumerator _pressCoroutine;

    public virtual void OnClick(PointerEventData eventData)
    {
    }

    public virtual void OnPress(PointerEventData eventData, float pressDuration)
    {
    }

    public virtual void OnBreakPress(PointerEventData eventData)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Prevent click on release
        if(!eventData.dragging)
        {
            // The time is measured from the last single-touch pointer down. For example, a down at
            // 10.0 and a click at 10.3 give 0.3, which is under the 0.5 default, so OnClick fires;
            // a 0.6 hold does not.
            float clickDuration = (Time.time - _lastPointerDownTime);
            if (clickDuration < maxClickDuration)
            {
                OnClick(eventData);
            }   
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A multi-touch down returns before it records the time or starts a press, so a later
        // click is timed from the earlier single-touch down.
        if (IsMultiTouch()) return;

        _lastPointerDownTime = Time.time;
        if (handlePressEvent)
            StartPress(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (handlePressEvent)
            BreakPress();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnPointerPress(PointerEventData eventData)
    {
        if (IsMultiTouch()) return;

        // The duration is the elapsed time since StartPress; during multi-touch frames no report
        // is made, but the coroutine keeps running.
        OnPress(eventData, Time.time - _pressStartTime);
    }

    public abstract void EnableInteract();
    public abstract void DisableInteract();

    private void StartPress(PointerEventData eventData)
    {
        _pressPointerData = eventData;
        _pressStartTime = Time.time;
        _pressCoroutine = OnPress();
        StartCoroutine(_pressCoroutine);
    }

    private void BreakPress()
    {
        if (_pressCoroutine != null)
        {
            StopCoroutine(_pressCoroutine);
            OnBreakPress(_pressPointerData);
        }
    }

    private IEnumerator OnPress()
    {
        // The loop yields before it reports, so the first report comes one frame after the down;
        // with maxPressDuration 2, reports arrive every frame for about 2 seconds.
        while(Time.time < _pressStartTime + maxPressDuration)
        {
            yield return null;
            OnPointerPress(_pressPointerData);
        }

        // When the time runs out, the press gets one last report and OnBreakPress without waiting
        // for the pointer to lift.
        OnPointerPress(_pressPointerData);
        OnBreakPress(_pressPointerData);
    }

    private bool IsMultiTouch()
    {
        return Input.touchCount > 1;
    }
}
