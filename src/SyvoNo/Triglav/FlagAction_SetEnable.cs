/*
 * Sets the enabled flag of each listed behaviour, in array order, when the public action method
 * runs; the action type passed in does not change what is applied.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    public class FlagAction_SetEnable : MonoBehaviour {	// MonoBehaviourのEnable設定を行う。

        /// <summary>
        /// Each entry sets one behaviour's enabled flag to the given value.
        /// </summary>
        [System.Serializable]
        public struct FlagAction_SetEnable_DataSet {
            public MonoBehaviour target;
            public bool enable;
        }

        public FlagAction_SetEnable_DataSet[] targets;


        public void actionProc() {
            // A null or empty array makes the call do nothing.
            if (targets != null && targets.Length > 0) {
                foreach (FlagAction_SetEnable_DataSet dataSet in targets) {
                    // Null targets are skipped.
                    if (dataSet.target != null) {
                        dataSet.target.enabled = dataSet.enable;
                    }
                }
            }
        }

        /// <summary>
        /// The action type is not read, so every call applies all entries the same way and
        /// repeating it gives the same result.
        /// </summary>
        public void doSetEnableAction(FlagControllerActionType actionsType) {
            actionProc();
        }

    }

}
