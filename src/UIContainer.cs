/*
 * Generic list of UI elements, each built from an origin object and keyed by the string GetKey
 * returns. Add gets an instance, parents it under elementsRoot, sets its Origin and registers it
 * under the key. Removal works by element or by origin and destroys the instance. Subclasses
 * supply the key and can replace how instances are created and destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIContainer<T, TOrigin> : MonoBehaviour where T : UIObject<TOrigin>
{
    public T elementTemplate;

    public RectTransform elementsRoot;

    private Dictionary<string, T> _elements = new Dictionary<string, T>();

    public void Foreach(Action<T> action)
    {
        foreach (KeyValuePair<string, T> element in _elements)
        {
            action(element.Value);
        }
    }

    protected virtual void Init(IEnumerable<TOrigin> origins)
    {
        foreach (TOrigin origin in origins)
        {
            Add(origin);
        }
    }

    protected virtual bool Contains(TOrigin origin)
    {
        // Membership is decided by key alone, so two origins with equal keys count as the same
        // element.
        return _elements.ContainsKey(GetKey(origin));
    }

    protected virtual T GetByOrigin(TOrigin origin)
    {
        // Throws KeyNotFoundException for an unknown origin, so callers check Contains first.
        return _elements[GetKey(origin)];
    }

    public virtual Dictionary<string, T> GetAllItems()
    {
        // Returns the internal dictionary itself, not a copy, so callers see and can alter live
        // state.
        return _elements;
    }

    protected virtual T Add(TOrigin origin)
    {
        T icon = GetInstance(origin);
        // False keeps the template's local layout values under the new parent.
        icon.transform.SetParent(elementsRoot, false);
        icon.Origin = origin;
        // Keys must be unique: Dictionary.Add throws ArgumentException for a key already present.
        _elements.Add(GetKey(origin), icon);
        return icon;
    }

    protected virtual T GetInstance(TOrigin origin)
    {
        T icon = ((GameObject)Instantiate(elementTemplate.gameObject)).GetComponent<T>();
        return icon;
    }

    public virtual void Remove(T uiObject)
    {
        // The key is recomputed from the element's current Origin, so that origin must still
        // produce the key it was added under.
        _elements.Remove(GetKey(uiObject.Origin));
        DestroyInstance(uiObject);
    }

    protected virtual void Remove(TOrigin origin)
    {
        Remove(GetByOrigin(origin));
    }

    protected virtual void DestroyInstance(T uiObject)
    {
        Destroy(uiObject.gameObject);
    }

    protected virtual void Clear()
    {
        // Instances are destroyed while the dictionary still lists them, and only then is the map
        // emptied.
        DestroyAllInstances();
        _elements.Clear();
    }

    protected virtual void DestroyAllInstances()
    {
        foreach (T element in _elements.Values)
        {
            DestroyInstance(element);
        }
    }

    protected abstract string GetKey(TOrigin origin);
}
