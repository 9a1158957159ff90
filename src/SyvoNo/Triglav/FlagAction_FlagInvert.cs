/*
 * Flag action that inverts the flags listed in flagsPattern within FlagController.flags and those
 * in workFlagsPattern within FlagController.flags_work. The action type argument is ignored.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    public class FlagAction_FlagInvert : FlagSetBase {
        public FlagController_FlagDataSet[] flagsPattern;
        public FlagController_FlagDataSet[] workFlagsPattern;

        protected void actionProc () {
            FlagController.InvertFlags (FlagController.flags, this.flagsPattern);
            FlagController.InvertFlags (FlagController.flags_work, this.workFlagsPattern);
        }
        public void doFlagInvertAction (FlagControllerActionType actionsType) {
            this.actionProc ();
        }
    }
}
