/*
 * Marks the event card's current event as complete when doAction runs, and does nothing if no
 * UIEventCardController instance exists.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    public class FlagAction_EventCardCompleteCurrentEvent : MonoBehaviour {
        private void actionProc () {
            if (UIEventCardController.instance != null) {
                UIEventCardController.instance.doCompleteCurrentEvent ();
            }
        }
        public void doAction () {
            this.actionProc ();
        }
    }
}
