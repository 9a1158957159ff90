/*
 * Switches the enabled flag of each listed 2D collider, in array order, when the public action
 * method runs; only the collider component changes, not its GameObject.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    public class FlagAction_SetEnableCollider : MonoBehaviour {	// Colliderをenableに設定する。

        /// <summary>
        /// Toggles a 2D collider's enabled flag.
        /// </summary>
        [System.Serializable]
        public struct FlagAction_SetEnableCollider_DataSet {
            public Collider2D target;
            public bool enable;
        }

        public FlagAction_SetEnableCollider_DataSet[] targets;

        protected void actionProc() {
            // A null or empty array leaves every collider as it is.
            if (targets != null && targets.Length > 0) {
                foreach (FlagAction_SetEnableCollider_DataSet dataSet in targets) {
                    // Null colliders are skipped.
                    if (dataSet.target != null) {
                        dataSet.target.enabled = dataSet.enable;
                    }
                }
            }
        }

        /// <summary>
        /// The action type is not read; each call reapplies all entries, so repeated calls give the
        /// same result.
        /// </summary>
        public void doSetEnableColliderAction(FlagControllerActionType actionsType) {
            actionProc();
        }

    }

}
