/*
 * Asset describing one kind of passer: its character, waypoint zone, delays and its own weight for
 * being picked from a weighted collection. Idle actions and spawn points are weighted entries too,
 * each drawn at random through a WeightedCollection in proportion to its weight.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Passers
{
    [CreateAssetMenu(menuName = "Passers/PasserData")]
    public class PassersData : ScriptableObject, IWeightObject
    {
        /// <summary>
        /// Named idle action; its weight sets how often GetRandomAction picks it relative to the
        /// others.
        /// </summary>
        [System.Serializable]
        public struct IdleActionData : IWeightObject
        {
            public string name;
            public float weight;

            public float Weight
            {
                get
                {
                    return this.weight;
                }
            }
        }
        
        /// <summary>
        /// Named spawn point, drawn in proportion to its weight.
        /// </summary>
        [System.Serializable]
        public struct SpawnData : IWeightObject
        {
            public string name;
            public float weight;

            public float Weight
            {
                get
                {
                    return this.weight;
                }
            }
        }

        [System.Serializable]
        public class LogicWeightedCollection : WeightedCollection<IdleActionData>
        {
        }
        
        [System.Serializable]
        public class SpawnWeightedCollection : WeightedCollection<SpawnData>
        {
        }
        
        public string characterName;
        public WaypointsZone zoneOfPoints;
        public int spamPointIndex;
        public List<MinMaxValue> delays;

        /// <summary>
        /// Default weight of 1, so passers with unchanged weights are equally likely.
        /// </summary>
        public float weight = 1.0f;

        public float Weight { get{ return weight;} }
        public LogicWeightedCollection logicCollection = new LogicWeightedCollection();
        public SpawnWeightedCollection spawnCollection = new SpawnWeightedCollection();

        /// <summary>
        /// Is can get one more random action.
        /// </summary>
        /// <returns></returns>
        public bool CanGetRandomAction()
        {
            // True when at least one idle action is listed.
            return logicCollection.Collection.Count != 0;
        }

        /// <summary>
        /// Gets a random action.
        /// </summary>
        /// <returns></returns>
        public IdleActionData GetRandomAction()
        {
           // The chance of each action is its weight divided by the sum of all weights in
           // logicCollection.
           return logicCollection.GetRandomWeightedItem();
        }

        public SpawnData GetRandomSpawnPosition()
        {
            return spawnCollection.GetRandomWeightedItem();
        }

        public SpawnData GetRandomSpawnPosition(out int index)
        {
            // index gives the position of the chosen entry in spawnCollection.Collection.
            return spawnCollection.GetRandomWeightedItem(out index);
        }
    }
}
