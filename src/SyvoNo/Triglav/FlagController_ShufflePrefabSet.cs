using System;
using System.Collections.Generic;
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// A prefab of FlagAction_InstantiateRandom that is used once, on the spawn point of the same
    /// list position.
    /// </summary>
    [Serializable]
    public class FlagController_ShufflePrefabSet
    {
        /// <summary>
        /// The random sort key the shuffle gives each entry.
        /// </summary>
        [HideInInspector]
        public int weight;

        public GameObject prefab;

        /// <summary>
        /// Sorts by weight, smallest first.
        /// </summary>
        public class Comparer : IComparer<FlagController_ShufflePrefabSet>
        {
            public int Compare(FlagController_ShufflePrefabSet a, FlagController_ShufflePrefabSet b)
            {
                return a.weight.CompareTo(b.weight);
            }
        }
    }
}
