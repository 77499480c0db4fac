/*
 * Object pool for Unity objects, keyed by prefab name. The first use of a name creates its Pool<T>
 * and a "[Pool]name" transform under the shared parent. GetObject reuses a pooled object or
 * generates a new one; PutObject, also reached through DespawnAction, returns an object to the
 * pool named by its GameObject name, so renaming a pooled object sends it to a new pool. The
 * active flag decides whether the parent stays active and whether objects are toggled on and off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityPool<T> where T : UnityEngine.Object, IUnityPoolable
{
	public UnityPool(Func<string, T> objGenerator, Transform parent, bool activePool = false)
	{
		if (objGenerator == null)
		{
			throw new ArgumentNullException();
		}
		this._objectPools = new Dictionary<string, Pool<T>>();
		this._objParents = new Dictionary<string, Transform>();
		this._objectGenerator = objGenerator;
		this._poolParent = parent;
		this._active = activePool;
		// With an inactive pool parent, every object under it is hidden through the hierarchy
		// without changing its own active flag.
		this._poolParent.gameObject.SetActive(this._active);
	}

	public void Precache(string prefabName, int count)
	{
		if (!this._objectPools.ContainsKey(prefabName))
		{
			this.CreateNewPool(prefabName);
		}
		for (int i = 0; i < count; i++)
		{
			this._objectPools[prefabName].PutObject(this.CreateNewObject(prefabName));
		}
	}

	public T GetObject(string prefabName)
	{
		if (!this._objectPools.ContainsKey(prefabName))
		{
			this.CreateNewPool(prefabName);
		}
		// The returned object keeps its pool transform as parent, so with an inactive pool it
		// stays hidden until the caller reparents it.
		T t = (!this._objectPools[prefabName].IsEmpty) ? this._objectPools[prefabName].GetObject() : this.CreateNewObject(prefabName);
		if (this._active)
		{
			t.gameObject.SetActive(true);
		}
		t.OnPoolExit();
		return t;
	}

	public void PutObject(T item)
	{
		if (!this._objectPools.ContainsKey(item.gameObject.name))
		{
			this.CreateNewPool(item.gameObject.name);
		}
		if (this._active)
		{
			item.gameObject.SetActive(false);
		}
		item.gameObject.transform.SetParent(this._objParents[item.gameObject.name]);
		this._objectPools[item.gameObject.name].PutObject(item);
		item.OnPoolEnter();
	}

	private T CreateNewObject(string prefabName)
	{
		T t = this._objectPools[prefabName].ObjectGenerator();
		t.gameObject.name = prefabName;
		if (this._active)
		{
			t.gameObject.SetActive(false);
		}
		t.gameObject.transform.SetParent(this._objParents[prefabName]);
		// Binding despawn to PutObject lets an object send itself back; the captured t is this
		// same instance.
		t.DespawnAction = delegate()
		{
			this.PutObject(t);
		};
		return t;
	}

	private void CreateNewPool(string prefabName)
	{
		this._objectPools.Add(prefabName, new Pool<T>(() => this._objectGenerator(prefabName)));
		Transform transform = new GameObject("[Pool]" + prefabName).transform;
		transform.SetParent(this._poolParent);
		this._objParents.Add(prefabName, transform);
	}

	private void Clear()
	{
		foreach (string key in this._objectPools.Keys)
		{
			foreach (T t in this._objectPools[key].GetObjectReferences())
			{
				UnityEngine.Object.Destroy(t);
			}
			this._objectPools[key].Clear();
		}
		this._objectPools.Clear();
		foreach (Transform transform in this._objParents.Values)
		{
			UnityEngine.Object.Destroy(transform.gameObject);
		}
		this._objParents.Clear();
	}

	private readonly Dictionary<string, Pool<T>> _objectPools;

	private readonly Func<string, T> _objectGenerator;

	private readonly Dictionary<string, Transform> _objParents;

	private readonly Transform _poolParent;

	private readonly bool _active;
}
