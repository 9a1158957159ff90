using System;
using System.Collections.Generic;
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// A default prefab of FlagAction_InstantiateRandom, picked with a chance in proportion to its
    /// weight for the spawn points the shuffled prefabs do not cover.
    /// </summary>
    [Serializable]
    public class FlagController_RandomPrefabSet
    {
        public int weight;

        public GameObject prefab;

        /// <summary>
        /// Sorts by weight, smallest first.
        /// </summary>
        public class Comparer : IComparer<FlagController_RandomPrefabSet>
        {
            public int Compare(FlagController_RandomPrefabSet a, FlagController_RandomPrefabSet b)
            {
                return a.weight.CompareTo(b.weight);
            }
        }
    }
}
