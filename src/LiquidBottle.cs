/*
 * Models a bottle whose fill level animates toward a target over time, next to a reserved amount
 * that is tracked separately. ReserveCapacity only moves ReservedCapacity within 0 to Capacity.
 * FillIn moves the target FillingProgressLimit within the same range and starts ProccesRoutine.
 * That routine steps FillingProgress toward the target each frame, raises the start, per-frame and
 * finish callbacks, and then raises OnFilled or OnEmptied. The _processing flag keeps a second
 * routine from starting; a FillIn during a run only changes the target, which the running loop
 * reads each frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class LiquidBottle : MonoBehaviour, ILiquidBottle
{
    private float _capacity = 0;
    private bool _processing = false;

    public float ReservedCapacity { get; private set; }
    public float FillingProgress { get; private set; }
    public float FillingProgressLimit { get; private set; }
    public float ProccesSpeed = 0;
    public UnityAction<LiquidBottle> OnFilled;
    public UnityAction<LiquidBottle> OnEmptied;
    public UnityAction<LiquidBottle> OnProccesing;
    public UnityAction<LiquidBottle> OnProccessingStart;
    public UnityAction<LiquidBottle> OnProccessingFinish;

    public float Capacity
    {
        get { return _capacity; }
        // Negative values become 0, so Filled and FullReserve always compare against a
        // non-negative capacity.
        set { _capacity = Mathf.Clamp(value, 0, float.MaxValue); }
    }

    public bool Filled
    {
        get { return Capacity <= FillingProgress; }
    }

    public bool Emptied
    {
        get { return FillingProgress <= 0; }
    }

    public bool FullReserve
    {
        get { return Capacity <= ReservedCapacity; }
    }

    public bool EmptyReserve
    {
        get { return ReservedCapacity <= 0; }
    }

    /// <summary>
    /// amount may be negative to release reserve, and the result is clamped. For example, Capacity
    /// 10, reserved 8 and amount 5 gives 10.
    /// </summary>
    public void ReserveCapacity(float amount)
    {
        float before = ReservedCapacity;
        float now = Mathf.Clamp(ReservedCapacity + amount, 0, Capacity);
        if (before < now || now < before)
        {
            ReservedCapacity = now;
        }
    }

    public void FillIn(float amount)
    {
        float before = FillingProgressLimit;
        float now = Mathf.Clamp(FillingProgressLimit + amount, 0, Capacity);
        // Only a real change moves the target. A call whose result clamps back to the old value
        // starts nothing.
        if (before < now || now < before)
        {
            FillingProgressLimit = now;
            if (!_processing)
                StartCoroutine(ProccesRoutine());
        }
    }

    public override string ToString()
    {
        return string.Format("{0} Liquid: {1}, FillingProgress: {2}, FillingProgressLimit: {3}, Capacity: {4}, Filled: {5}, Emptied: {6}", gameObject.name, ReservedCapacity.ToString(), FillingProgress.ToString(), FillingProgressLimit.ToString(), Capacity.ToString(), Filled.ToString(), Emptied.ToString());
    }

    /// <summary>
    /// Reads FillingProgressLimit on every pass, so raising or lowering it mid-run redirects the
    /// animation. Each frame moves by Time.deltaTime times ProccesSpeed; for example, speed 2 with
    /// a 0.5 s frame moves 1 unit.
    /// </summary>
    IEnumerator ProccesRoutine()
    {
        _processing = true;
        EventHelper.SafeCall(OnProccessingStart, this);

        while (this.FillingProgress != this.FillingProgressLimit)
        {
            this.FillingProgress = Mathf.MoveTowards(this.FillingProgress, this.FillingProgressLimit, Time.deltaTime * ProccesSpeed);
            EventHelper.SafeCall(OnProccesing, this);
            yield return 0;
        }
        _processing = false;

        EventHelper.SafeCall(OnProccessingFinish, this);

        // Filled is checked first, so a zero-capacity bottle that ends at 0 raises OnFilled rather
        // than OnEmptied.
        if (Filled)
        {
            EventHelper.SafeCall(OnFilled, this);
        }
        else if (Emptied)
        {
            EventHelper.SafeCall(OnEmptied, this);
        }
    }
}
