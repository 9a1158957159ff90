/*
 * Drops whatever the inherited itemDropper rolls, with no flag check, through doDrop.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    public class CustomItemDropperForMob : CustomItemDropperBase {
        public override void doCustonDrop() {
            string rollResultItem = itemDropper.doItemRoll();
            doDrop(rollResultItem);
        }
    }
}
