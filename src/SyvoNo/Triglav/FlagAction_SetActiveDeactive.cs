/*
 * Activates or deactivates a fixed list of GameObjects. Flag events choose the direction by
 * calling doSetActiveAction or doSetDeactiveAction, and null entries are skipped.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    public class FlagAction_SetActiveDeactive : MonoBehaviour {	// オブジェクトのアクティブ化を設定する。

        public GameObject[] targets;

        /// <summary>
        /// Every target receives the same isActive value.
        /// </summary>
        public void actionProc(bool isActive) {
            if (targets != null && targets.Length > 0) {
                foreach (GameObject target in targets) {
                    if (target != null) {
                        target.SetActive(isActive);
                    }
                }
            }
        }

        public void doSetActiveAction(FlagControllerActionType actionsType) {
            actionProc(true);
        }

        public void doSetDeactiveAction(FlagControllerActionType actionsType) {
            actionProc(false);
        }

    }
}
