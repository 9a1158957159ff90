/*
 * Picks the item a boss leaves: when the flag check's result equals isLogicInvert the fixed item
 * ID is used, otherwise the inherited itemDropper rolls one, and either result goes to doDrop.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    public class CustomItemDropperForBoss : CustomItemDropperBase {
        public string fixedItemID = string.Empty;
        public FlagController_FlagDataSet[] AND_FlagsPattern;
        public FlagController_FlagDataSet[] AND_WorkFlagsPattern;
        public FlagController_FlagDataSet[] OR_FlagsPattern;
        public FlagController_FlagDataSet[] OR_WorkFlagsPattern;
        public bool isLogicInvert = false;

        public override void doCustonDrop() {
            string rollResultItem = string.Empty;
            // Example: with isLogicInvert false, the fixed item is used only when CheckFlags
            // returns false; setting it to true flips this, so the fixed item comes only when the
            // flags match.
            if(FlagController.CheckFlags(
                FlagController.flags,
                FlagController.flags_work,
                OR_FlagsPattern,
                OR_WorkFlagsPattern,
                AND_FlagsPattern,
                AND_WorkFlagsPattern
            ) == isLogicInvert) {
                rollResultItem = fixedItemID;
            }else {
                rollResultItem = itemDropper.doItemRoll();
            }

            doDrop(rollResultItem);
        }
    }
}
