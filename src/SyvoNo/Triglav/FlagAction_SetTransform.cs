/*
 * Applies configured position, rotation and scale to target Transforms when a flag event calls
 * doSetTransformAction. Each part is applied only when its set flag is on, and position and
 * rotation can be given in local or world space.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    public class FlagAction_SetTransform : MonoBehaviour {    // Transformを設定する。

        [System.Serializable]
        public struct FlagAction_SetTransform_DataSet {
            public Transform target;

            public bool setPosition;
            public Vector3 position;
            /// <summary>
            /// Space.Self writes localPosition, relative to the parent; any other value writes the
            /// world position.
            /// </summary>
            public Space positionRelativeTo;

            public bool setRotation;
            public Vector3 rotationEulerAngles;
            public Space rotationRelativeTo;

            public bool setScale;
            /// <summary>
            /// Always applied as a local scale; there is no world-space option.
            /// </summary>
            public Vector3 localScale;
        }

        public FlagAction_SetTransform_DataSet[] targets;

        /// <summary>
        /// Each entry is a struct copy, but target is a reference, so the changes reach the real
        /// Transform. The order per target is position, rotation, then scale.
        /// </summary>
        protected void actionProc() {
            if (targets != null && targets.Length > 0) {
                foreach (FlagAction_SetTransform_DataSet data in targets) {
                    if (data.target != null) {
                        if (data.setPosition) {
                            if (data.positionRelativeTo == Space.Self) {
                                data.target.localPosition = data.position;
                            } else {
                                // World space places the target at the given point whatever its
                                // parent. For example, with an unrotated, unscaled parent at
                                // 10,0,0, position 0,0,0 leaves localPosition at -10,0,0.
                                data.target.position = data.position;
                            }
                        }
                        if (data.setRotation) {
                            if( data.rotationRelativeTo == Space.Self ) {
                                // The rotation is cleared here, then Rotate applies the angles
                                // once in the same space.
                                data.target.localEulerAngles = Vector3.zero;
                            } else {
                                data.target.eulerAngles = Vector3.zero;
                            }
                            // Example: with 0,0,90 in Self space, the result is 90 degrees about
                            // z.
                            data.target.Rotate(data.rotationEulerAngles, data.rotationRelativeTo);
                        }
                        if (data.setScale) {
                            data.target.localScale = data.localScale;
                        }
                    }
                }
            }
        }

        public void doSetTransformAction(FlagControllerActionType actionsType) {
            actionProc();
        }

    }
}
