/*
 * Flag action that instantiates every configured prefab set through FlagController. Each one is
 * parented under this object, or under this object's parent when isParentOwnerParent is set.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    public class FlagAction_Instantiate : MonoBehaviour {

        [SerializeField]
        public FlagController_InstantiationSet[] prefabs;

        protected void actionProc () {
            foreach (FlagController_InstantiationSet set in this.prefabs) {
                FlagController.InstantiationPrefab (set, !set.isParentOwnerParent ? this.transform : this.transform.parent);
            }
        }

        public void doInstantiateAction (FlagControllerActionType actionsType) {
            this.actionProc ();
        }
    }
}
