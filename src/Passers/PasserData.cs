using UnityEngine;

namespace Passers
{
    /// <summary>
    /// Represents a delay for each passer.
    /// </summary>
    [System.Serializable]
    public struct MinMaxValue
    {
        public float min;
        public float max;

        public MinMaxValue(float minValue, float maxValue)
        {
            this.min = minValue;
            this.max = maxValue;
        }

        /// <summary>
        /// Float Random.Range includes both ends; min greater than max is not checked.
        /// </summary>
        public float GetRandom()
        {
            return Random.Range(min, max);
        }
    }

    /// <summary>
    /// Data base for all passers.
    /// </summary>
    [CreateAssetMenu(menuName = "Passers/PasserDataBase")]
    public class PassersDataBase : ScriptableObject
    {
        /// <summary>
        /// This delay, between creation of a new passer.
        /// </summary>
        public MinMaxValue delay;

        [System.Serializable]
        public class PassersDataWeightedCollection : WeightedCollection<PassersData>
        {
        }

        /// <summary>
        /// List of all passers.
        /// </summary>
        public PassersDataWeightedCollection data = new PassersDataWeightedCollection();

        /// <summary>
        /// randIndex is the position in data.Collection, drawn by passer weight.
        /// </summary>
        public PassersData GetRandomPasserData(out int randIndex)
        {
            return data.GetRandomWeightedItem(out randIndex);
        }
    }
}
