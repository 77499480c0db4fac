/*
 * Runs delayed callbacks and other coroutines from static code by hosting them on the singleton,
 * which CreateInstance(true) creates on first use. Each Invoke overload starts a coroutine that
 * waits either a number of seconds or a given YieldInstruction. It then calls the action through
 * SafeCall; the generic forms pass the argument captured at call time.
 */
using System;
using System.Collections;
using UnityEngine;

public class InvokeHelper : MonoSingleton<InvokeHelper>
{
    public static void Invoke(Action action, float time)
    {
        if (!HasInstance)
        {
            CreateInstance(true);
        }
        Instance.StartCoroutine(Instance.InvokeCoroutine(action, time));
    }

    public static void Invoke<T>(Action<T> action, T arg, float time)
    {
        if (!HasInstance)
        {
            CreateInstance(true);
        }
        Instance.StartCoroutine(Instance.InvokeCoroutine(action, arg, time));
    }

    public static void Invoke(Action action, YieldInstruction time)
    {
        if (!HasInstance)
        {
            CreateInstance(true);
        }
        Instance.StartCoroutine(Instance.InvokeCoroutine(action, time));
    }

    public static void Invoke<T>(Action<T> action, T arg, YieldInstruction time)
    {
        if (!HasInstance)
        {
            CreateInstance(true);
        }
        Instance.StartCoroutine(Instance.InvokeCoroutine(action, arg, time));
    }

    public static void InvokeCoroutine(IEnumerator coroutine)
    {
        if (!HasInstance)
        {
            CreateInstance(true);
        }
        // Every coroutine runs on this instance, so it stops if the instance's GameObject is
        // deactivated or destroyed.
        Instance.StartCoroutine(coroutine);
    }


    protected IEnumerator InvokeCoroutine(Action action, float time)
    {
        // WaitForSeconds runs on scaled time, so a Time.timeScale of 0 holds the call back
        // indefinitely.
        yield return new WaitForSeconds(time);
        action.SafeCall();
    }

    protected IEnumerator InvokeCoroutine(Action action, YieldInstruction time)
    {
        yield return time;
        action.SafeCall();
    }

    protected IEnumerator InvokeCoroutine<T>(Action<T> action, T arg, float time)
    {
        yield return new WaitForSeconds(time);
        action.SafeCall<T>(arg);
    }

    protected IEnumerator InvokeCoroutine<T>(Action<T> action, T arg, YieldInstruction time)
    {
        yield return time;
        action.SafeCall<T>(arg);
    }
}
