/*
 * Sets the active state of configured GameObjects, or of only their direct children, when a flag
 * event calls doSetActiveAction; the action type is ignored. Each entry is handled on its own, and
 * null targets are skipped.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    public class FlagAction_SetActive : MonoBehaviour {	// オブジェクトのアクティブ化を設定する。

        [System.Serializable]
        public struct FlagAction_SetActive_DataSet {
            public GameObject target;
            public bool active;
            /// <summary>
            /// When true, the target itself keeps its state and only its direct children are
            /// switched.
            /// </summary>
            public bool isOnlyChildren;
        }

        public FlagAction_SetActive_DataSet[] targets;


        public void actionProc() {
            if (targets != null && targets.Length > 0) {
                foreach (FlagAction_SetActive_DataSet dataSet in targets) {
                    if (!dataSet.isOnlyChildren) {
                        if (dataSet.target != null) {
                            dataSet.target.SetActive(dataSet.active);
                        }
                    } else if (dataSet.target != null) {
                        // Enumerating a Transform yields only its direct children; grandchildren
                        // keep their own active flags.
                        foreach (Transform targetChild in dataSet.target.transform) {
                            targetChild.gameObject.SetActive(dataSet.active);
                        }
                    }
                }
            }
        }

        public void doSetActiveAction(FlagControllerActionType actionsType) {
            actionProc();
        }

    }

}
