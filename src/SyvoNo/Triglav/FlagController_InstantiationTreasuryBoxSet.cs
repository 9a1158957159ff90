using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// One treasure box spawned by FlagAction_InstantiateTreasuryBox. As in CustomItemDropperBase,
    /// a fixed itemID wins; without one the drop lists are rolled, and an empty roll spawns no box.
    /// </summary>
    [Serializable]
    public class FlagController_InstantiationTreasuryBoxSet
    {
        public string itemID = string.Empty;

        public ItemDropController itemDropper = new ItemDropController();

        /// <summary>
        /// Where the box appears; null uses the owner's transform.
        /// </summary>
        public Transform position;
    }
}
