/*
 * Invokes its flag action list with the enter type after waiting wait seconds. While a wait is
 * pending, further calls are ignored rather than queued, so several triggers within one wait cause
 * a single invocation.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

namespace SyvoNo.Triglav {
    public class FlagAction_WaitToAction : FlagSetBase {    // アクションを待機して実行する。

        public float wait;

        [SerializeField]
        private FlagActionEvent m_Actions = new FlagActionEvent();

        /// <summary>
        /// Set for the length of the wait; cleared only after the actions have run.
        /// </summary>
        protected bool isQueued;


        protected IEnumerator waitToAction() {
            isQueued = true;
            yield return new WaitForSeconds(wait);
            m_Actions.Invoke(FlagControllerActionType.enter);
            isQueued = false;
        }


        protected void actionProc() {
            if (!isQueued) {
                StartCoroutine(waitToAction());
            }
        }

        public void doDelayAction(FlagControllerActionType actionsType) {
            actionProc();
        }
    }
}
