using System;
using UnityEngine;

/// <summary>
/// An object a UnityPool can hold: the pool sets DespawnAction so Despawn returns the object to
/// it, and calls OnPoolEnter/OnPoolExit as it stores and hands out the object.
/// </summary>
public interface IUnityPoolable
{
    GameObject gameObject { get; }

    Action DespawnAction { get; set; }

    void OnPoolEnter();

    void OnPoolExit();

    void Despawn();
}
