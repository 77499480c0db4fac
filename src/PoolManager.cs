/*
 * Singleton host for object pools, each parented under its own child holder object.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class PoolManager : MonoSingleton<PoolManager>
{
    public static PoolManager GetInstance()
    {
        // Returns the existing instance, or creates one on first use.
        return HasInstance ? Instance : CreateInstance(false);
    }

    protected override void Init()
    {
        base.Init();
    }

    private void InitPool<T>(string poolName, Func<string, T> objGenerator, out UnityPool<T> targetPool,
        bool activePool) where T : Object, IUnityPoolable
    {
        // The named holder keeps each pool's objects grouped under this manager.
        GameObject holderGo = new GameObject(poolName);
        holderGo.transform.SetParent(transform);

        targetPool = new UnityPool<T>(objGenerator, holderGo.transform, activePool);
    }

    public void Precache()
    {
    }
}
