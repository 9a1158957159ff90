/*
 * Flag action that sets the flags listed in flagsPattern within FlagController.flags and those in
 * workFlagsPattern within FlagController.flags_work. Every call applies both sets, whatever the
 * action type.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    public class FlagAction_FlagSet : FlagSetBase {
        public FlagController_FlagDataSet[] flagsPattern;
        public FlagController_FlagDataSet[] workFlagsPattern;

        /// <summary>
        /// Unity calls this Start instead of FlagSetBase's, so base.Start is called explicitly to
        /// keep the base setup running.
        /// </summary>
        protected void Start () {
            base.Start ();
        }

        protected void actionProc () {
            FlagController.SetFlags (FlagController.flags, this.flagsPattern);
            FlagController.SetFlags (FlagController.flags_work, this.workFlagsPattern);
        }

        public void doSetFlagsAction (FlagControllerActionType actionsType) {
            this.actionProc ();
        }
    }
}
