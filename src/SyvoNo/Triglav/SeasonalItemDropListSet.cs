/*
 * A drop list tagged with an eventID, which PropertyOrder(1) shows before the inherited fields at
 * 10.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace SyvoNo.Triglav {
    [System.Serializable]
    public class SeasonalItemDropListSet : ItemDropListSet {
        [PropertyOrder(1)] public string eventID;
    }
}
