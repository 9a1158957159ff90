using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// One prefab spawned by FlagAction_Instantiate through FlagController.InstantiationPrefab.
    /// </summary>
    [Serializable]
    public class FlagController_InstantiationSet
    {
        /// <summary>
        /// An empty entry spawns nothing.
        /// </summary>
        public GameObject prefab;

        /// <summary>
        /// Name of the instance; empty falls back to the prefab name.
        /// </summary>
        public string instName;

        /// <summary>
        /// Spawn point; null keeps the prefab's own placement under the parent.
        /// </summary>
        public Transform position;

        /// <summary>
        /// When set, the instance goes under the owner's parent instead of under the owner.
        /// </summary>
        public bool isParentOwnerParent;

        /// <summary>
        /// True takes the spawn point in world space, false its local position under the parent.
        /// </summary>
        public bool worldPositionStays = true;
    }
}
