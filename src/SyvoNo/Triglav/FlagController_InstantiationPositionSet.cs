using System;
using System.Collections.Generic;
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// A spawn point of FlagAction_InstantiateRandom.
    /// </summary>
    [Serializable]
    public class FlagController_InstantiationPositionSet
    {
        /// <summary>
        /// The random sort key the shuffle gives each entry.
        /// </summary>
        [HideInInspector]
        public int weight;

        /// <summary>
        /// Name of the instance; empty falls back to the prefab name.
        /// </summary>
        public string instName;

        public Transform transform;

        /// <summary>
        /// True takes the point in world space, false its local position under the spawner.
        /// </summary>
        public bool worldPositionStays = true;

        /// <summary>
        /// Sorts by weight, smallest first.
        /// </summary>
        public class Comparer : IComparer<FlagController_InstantiationPositionSet>
        {
            public int Compare(FlagController_InstantiationPositionSet a, FlagController_InstantiationPositionSet b)
            {
                return a.weight.CompareTo(b.weight);
            }
        }
    }
}
