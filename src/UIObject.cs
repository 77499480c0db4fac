/*
 * Base class for UI elements bound to one data origin. Origin can be assigned once and then calls
 * OnOriginSet; Reset clears it so a pool can reuse the element.
 */
using System;
using UnityEngine;

public class UIObject<T> : MonoBehaviour, IPoolableObject
{
	private T _origin;

	public T Origin
	{
		get
		{
			return _origin;
		}
		set
		{
			if(_origin != null)
			{
				throw new ArgumentException("origin is already set");
			}
			_origin = value;
			OnOriginSet();
		}
	}

	public void InitPool()
	{
	}

	public void Reset()
	{
		_origin = default(T);
	}

	protected virtual void OnOriginSet()
	{
	}
}
