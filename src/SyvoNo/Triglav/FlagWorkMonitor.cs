/*
 * Mirrors sixteen work flags for one floor into bools shown in the inspector. OnEnable and
 * OnDisable add and remove this monitor with FlagController's listener and trigger lists.
 * onChangeFlags rereads the flags, and OnEnable calls it directly once FlagController.initialized
 * is set. The bools are only written, never read back, so editing them changes no flag.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagWorkMonitor : MonoBehaviour {

		/// <summary>
		/// Selects the block of 16 flag numbers that starts at floorNo * 16.
		/// </summary>
		public int floorNo;
		/// <summary>
		/// Declared from bit15 down to bit00; bitNN holds flag floorNo*16+NN.
		/// </summary>
		public bool bit15;
		public bool bit14;
		public bool bit13;
		public bool bit12;
		public bool bit11;
		public bool bit10;
		public bool bit09;
		public bool bit08;
		public bool bit07;
		public bool bit06;
		public bool bit05;
		public bool bit04;
		public bool bit03;
		public bool bit02;
		public bool bit01;
		public bool bit00;
		
		protected void OnEnable() {
            FlagController.flagCheckerList.addListener(this);
            FlagController.addFlagTrigger(this);

            if (FlagController.initialized) {
                onChangeFlags();
            }
        }

        protected void OnDisable() {
            FlagController.flagCheckerList.removeListener(this);
            FlagController.removeFlagTrigger(this);
        } 
		
        public void onChangeFlags() {
            // Example: floorNo 2 reads flags 32 to 47, with flag 32 in bit00 and flag 47 in bit15.
            int flagNo = floorNo * 16;
            bit00 = FlagController.flags_work.Get(flagNo); flagNo++;
            bit01 = FlagController.flags_work.Get(flagNo); flagNo++;
            bit02 = FlagController.flags_work.Get(flagNo); flagNo++;
            bit03 = FlagController.flags_work.Get(flagNo); flagNo++;
            bit04 = FlagController.flags_work.Get(flagNo); flagNo++;
            bit05 = FlagController.flags_work.Get(flagNo); flagNo++;
            bit06 = FlagController.flags_work.Get(flagNo); flagNo++;
            bit07 = FlagController.flags_work.Get(flagNo); flagNo++;
            bit08 = FlagController.flags_work.Get(flagNo); flagNo++;
            bit09 = FlagController.flags_work.Get(flagNo); flagNo++;
            bit10 = FlagController.flags_work.Get(flagNo); flagNo++;
            bit11 = FlagController.flags_work.Get(flagNo); flagNo++;
            bit12 = FlagController.flags_work.Get(flagNo); flagNo++;
            bit13 = FlagController.flags_work.Get(flagNo); flagNo++;
            bit14 = FlagController.flags_work.Get(flagNo); flagNo++;
            bit15 = FlagController.flags_work.Get(flagNo); flagNo++;

        }
    }
}
