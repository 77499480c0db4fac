/*
 * Runs a supplied callback every frame while started. StopUpdater disables the component before
 * dropping the callback, so Update stops before the action is cleared.
 */
using System;
using UnityEngine;

public class UIUpdater : MonoBehaviour
{
    private Action _updateAction;

    public void StartUpdater(Action updateAction)
    {
        this._updateAction = updateAction;
        this.enabled = true;
    }

    public void StopUpdater()
    {
        this.enabled = false;
        this._updateAction = null;
    }

    private void Update()
    {
        this._updateAction.Invoke();
    }
}
