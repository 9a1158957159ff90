/*
 * Small serializable data types: an integer range with a random pick, and a weight base class that
 * PrefabWithWeight extends with a prefab.
 */
using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
    [Serializable]
    public struct MinMaxInt
    {
        public int min;
        public int max;

        public MinMaxInt(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        public int randomValue
        {
            get
            {
                // Random.Range with integers excludes its upper bound, so the +1 makes max
                // reachable; (2, 4) yields 2, 3 or 4.
                return UnityEngine.Random.Range(this.min, this.max + 1);
            }
        }

        /// <summary>
        /// Adds the two ranges member by member: (1, 2) + (3, 5) gives (4, 7).
        /// </summary>
        public static MinMaxInt operator +(MinMaxInt a, MinMaxInt b)
        {
            return new MinMaxInt(a.min + b.min, a.max + b.max);
        }
    }

    [Serializable]
    public class PrefabWithWeight : WithWeightBase
    {
        public GameObject prefab;
    }

    [Serializable]
    public class WithWeightBase
    {
        public int weight;
    }
}
