/*
 * Flag action that spawns each configured FlagController_InstantiationTreasuryBoxSet through
 * FlagController.InstantiationTreasuryBox, always parenting it under this object's transform.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
    public class FlagAction_InstantiateTreasuryBox : MonoBehaviour {

        [SerializeField]
        public FlagController_InstantiationTreasuryBoxSet[] prefabs;

        protected void actionProc () {
            foreach (FlagController_InstantiationTreasuryBoxSet set in this.prefabs) {
                FlagController.InstantiationTreasuryBox (set, this.transform);
            }
        }

        public void doInstantiateAction (FlagControllerActionType actionsType) {
            this.actionProc ();
        }
    }
}
