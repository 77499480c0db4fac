using System;
using System.Collections.Generic;

/// <summary>
/// Stack of reusable objects; GetObject makes a new one with the generator when the pool is empty.
/// </summary>
public class Pool<T>
{
    private readonly Stack<T> _objects = new Stack<T>();

    public Pool(Func<T> objectGenerator)
    {
        ObjectGenerator = objectGenerator;
    }

    public Func<T> ObjectGenerator { get; private set; }

    public bool IsEmpty
    {
        get
        {
            return _objects.Count == 0;
        }
    }

    public virtual T GetObject()
    {
        return _objects.Count > 0 ? _objects.Pop() : CreateObject();
    }

    public virtual void PutObject(T item)
    {
        _objects.Push(item);
    }

    public virtual T CreateObject()
    {
        return ObjectGenerator();
    }

    public virtual void Clear()
    {
        _objects.Clear();
    }

    /// <summary>
    /// The objects stored in the pool now.
    /// </summary>
    public IEnumerable<T> GetObjectReferences()
    {
        return _objects.ToArray();
    }
}
