/*
 * Pools inactive UI component instances cloned from one prefab so they can be reused instead of
 * being instantiated and destroyed each time. Idle items sit disabled under a pool parent in
 * _itemPool. Get moves one to _activedPool, reparents it if needed and enables it, creating a new
 * one when none is left. The Destroy methods disable and reset items and move them back. Because
 * the pool is a struct, a default value has null lists, which Get and the DestroyAll methods check
 * for.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;

public struct UIPool<T> where T : Component, IPoolableObject
{
    readonly List<T> _itemPool;
    List<T> _activedPool;

    readonly Transform _poolParent;
    readonly T _baseObject;
    /// <summary>
    /// True when idle items live under a separate parent, so Get moves them under the target and
    /// Destroy moves them back; false when the given pool parent is the base parent itself, and
    /// items stay where they are.
    /// </summary>
    bool _needChangeParent;

	Transform _baseTransform;

    public UIPool(T baseObject, Transform baseParent, int startSize = 64, GameObject parentGameObjcet = null)
	{
        _baseTransform = baseParent;
		if (parentGameObjcet == null) {
			// With no parent given, a new container is made under the UI controller's pool
			// container.
			_poolParent = new GameObject (baseObject.name + "_PoolParent").transform;
			_poolParent.SetParent (UIMainController.Instance.poolContainer);
			_needChangeParent = true;
		} else {
            _needChangeParent = !(baseParent.GetInstanceID() == parentGameObjcet.transform.GetInstanceID());
			_poolParent = parentGameObjcet.transform;
		}

        _baseObject = baseObject;

		_itemPool = new List<T>(startSize);
		_activedPool = new List<T>();

		for (int i = 0; i < startSize; i++) {
			Instantiate(false);
		}
    }

    public UIPool(T baseObject, Transform baseParent, int startSize, GameObject parentGameObjcet, bool async)
    {
        _baseTransform = baseParent;
        if (parentGameObjcet == null)
        {
            _poolParent = new GameObject(baseObject.name + "_PoolParent").transform;
            _poolParent.SetParent(UIMainController.Instance.poolContainer);
            _needChangeParent = true;
        }
        else
        {
            _needChangeParent = !(baseParent.GetInstanceID() == parentGameObjcet.transform.GetInstanceID());
            _poolParent = parentGameObjcet.transform;
        }

        _baseObject = baseObject;

        _itemPool = new List<T>(startSize);
        _activedPool = new List<T>();

        // With async set, no items are made up front; Get then creates each one on demand.
        if (!async)
        {
            for (int i = 0; i < startSize; i++)
            {
                Instantiate(false);
            }
        }
    }

   

    /// <summary>
    /// notAddToPool leaves the new instance out of _itemPool; Get uses this when it hands the item
    /// straight out.
    /// </summary>
    public T Instantiate(bool notAddToPool = false)
    {
        T obj = Object.Instantiate(_baseObject) as T;
        obj.transform.SetParent(_poolParent);
        obj.gameObject.SetActive(false);
        obj.transform.localScale = Vector3.one; 
        if (notAddToPool == false)
        {
            _itemPool.Add(obj as T);
        }
		obj.InitPool ();
        return obj;
    }

    public T Get(bool createWhenNoneLeft = true)
    {
        return Get(_baseTransform, createWhenNoneLeft);
    }

    public T Get(Transform cTransform, bool createWhenNoneLeft  = true) {
		if (_itemPool == null)
		{
			Debug.LogError("Error: pool not created!");
			return null;
		}
        if (_itemPool.Count > 0) {
            // Takes the last idle item so that removing it from the list stays constant time.
            var result = _itemPool [_itemPool.Count - 1];
            if (_needChangeParent) {
                result.gameObject.transform.SetParent (cTransform);
            }
            result.gameObject.SetActive (true);
            _itemPool.RemoveAt (_itemPool.Count - 1);
            _activedPool.Add (result);
            result.gameObject.transform.localScale = Vector3.one;
            var pos = result.gameObject.transform.localPosition;
            // Local z is zeroed so a reused item sits flat on its parent's plane.
            pos.z = 0;
            result.gameObject.transform.localPosition = pos;
            return result;
        } else if (createWhenNoneLeft) {
            // An item created here is not in _itemPool yet; it joins it when returned through
            // Destroy, so the pool grows to match peak demand.
            var result = Instantiate(true);
            _activedPool.Add (result);
            if (_needChangeParent) {
                result.gameObject.transform.SetParent (cTransform);
            }
            result.gameObject.SetActive (true);
            result.gameObject.transform.localScale = Vector3.one;
            var pos = result.gameObject.transform.localPosition;
            pos.z = 0;
            result.gameObject.transform.localPosition = pos;
            return result;
        }
        return null;
    }

	public void Destroy(T item) {
		if (item == null) {
			return;
		}

        if (_needChangeParent) {
			item.transform.SetParent (_poolParent);
        	item.transform.localScale = Vector3.one;
		}
        item.gameObject.SetActive (false);
        _itemPool.Add (item);
        _activedPool.Remove (item);

		// Reset runs once the item is back in _itemPool, so its state is cleared before the next
		// Get.
		item.Reset();
    }

	public void DestroyAll(Transform cTransform) {
		if (_itemPool == null || _activedPool == null) {
			return;
		}

		// Iterates backwards so RemoveAt does not shift the items still to be visited.
		for (int i = _activedPool.Count - 1; i >= 0; i--) {	
			T result = _activedPool[i];
			// Matches the item whose own GameObject is cTransform's, unlike DestroyAllFrom, which
			// matches items parented to cTransform.
			if (result.gameObject.GetInstanceID() == cTransform.gameObject.GetInstanceID()) {
				if (_needChangeParent) {
                    result.transform.localScale = Vector3.one;
                    result.transform.SetParent(_poolParent);
                }
				result.gameObject.SetActive (false);
				result.Reset();
				_itemPool.Add (result);
				_activedPool.RemoveAt (i);
			}
		}
	}
	public void DestroyAllFrom(Transform cTransform) {
		if (_itemPool == null || _activedPool == null) {
			return;
		}
        // Transform ids are compared with transform ids, since a GameObject and its Transform have
        // different instance ids.
        int instanceID = cTransform.GetInstanceID();
		for (int i = _activedPool.Count - 1; i >= 0; i--) {	
			T result = _activedPool[i];
			if (result.gameObject.transform.parent.GetInstanceID() == instanceID) {
                if (_needChangeParent)
                {
                    result.transform.localScale = Vector3.one;
                    result.transform.SetParent(_poolParent);
                }
				result.gameObject.SetActive (false);
				result.Reset();
				_itemPool.Add (result);
				_activedPool.RemoveAt (i);
			}
		}
	}

    public void DestroyAll()
    {
        if (_itemPool == null || _activedPool == null)
        {
            return;
        }

        for (int i = _activedPool.Count - 1; i >= 0; i--)
        {
            T result = _activedPool[i];
            if (_needChangeParent)
            {
                result.transform.localScale = Vector3.one;
                result.transform.SetParent(_poolParent);
            }
            result.gameObject.SetActive(false);
            result.Reset();
            _itemPool.Add(result);
            _activedPool.RemoveAt(i);
        }
    }

    public List<T> GetActived() {
		if (_activedPool == null) {
			_activedPool = new List<T> ();
		}
        return _activedPool;
    }

}
