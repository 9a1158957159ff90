using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// One prefab of a PrefabSetter, placed at position's world position.
    /// </summary>
    [Serializable]
    public class PrefabSetterDataSet
    {
        public GameObject prefab;

        public Transform position;

        /// <summary>
        /// Name of the instance; empty falls back to the prefab name.
        /// </summary>
        public string instanceName;
    }
}
