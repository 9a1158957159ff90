/*
 * Flag action that opens the quick guide panel when one exists. Both doAction overloads do the
 * same thing; the typed one ignores its action type.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    public class FlagAction_OpenQuickGuide : MonoBehaviour, FlagController.IFlagAction {

        private void doOpenQuickGuide () {
            if (UIQuickGuidePanelController.instance != null) {
                UIQuickGuidePanelController.instance.doOpen ();
            }
        }

        private void actionProc () {
            this.doOpenQuickGuide ();
        }

        public void doAction () {
            this.actionProc ();
        }

        public void doAction (FlagControllerActionType actionsType) {
            this.actionProc ();
        }
    }
}
