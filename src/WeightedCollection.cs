/*
 * Picks items from a serialized list at random, either in proportion to each item's Weight or
 * uniformly. Weights are copied into a cached array on the first draw and reused after that.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IWeightObject
{
    float Weight { get; }
}

[Serializable]
public class WeightedCollection<T> where T : IWeightObject
{
    /// <summary>
    /// Not serialized, so it starts out null after loading. It is rebuilt only while null or empty,
    /// so changes to the list or to weights after the first draw are not picked up.
    /// </summary>
    [NonSerialized] private float[] _weights;
    [SerializeField] private List<T> _collection = new List<T>();

    public List<T> Collection
    {
        get
        {
            return this._collection;
        }
        protected set
        {
            this._collection = value;
        }
    }

    void Init()
    {
        _weights = new float[Collection.Count];
        for (int i = 0; i < Collection.Count; ++i)
        {
            _weights[i] = Collection[i].Weight;
        }
    }

    public T GetRandomWeightedItem()
    {
        if (_weights == null || _weights.Length == 0)
        {
            Init();
        }

        return Collection[RandFuncs.Sample(_weights)];
    }

    public  T GetRandomWeightedItem(out int randIndex)
    {
        if (_weights == null || _weights.Length == 0)
        {
            Init();
        }

        // randIndex lets callers know which list position was drawn.
        randIndex = RandFuncs.Sample(_weights);
        return Collection[randIndex]; 
    }

    public T GetRandomItem()
    {
        if (_weights == null || _weights.Length == 0)
        {
            Init();
        }

        // Uniform pick that ignores weights, though it builds the weight cache as well.
        return Collection[RandFuncs.RndRange(Collection.Count)];
    }
}
