/*
 * Flag action that removes the listed items from the inventory. It invokes m_Actions with the
 * match type only when UIInventoryController.removeItems reports success. ItemRemoveDataSet adds
 * an isMultiple flag to an item ID.
 */
using System;
using UnityEngine;

namespace SyvoNo.Triglav {
    public class FlagAction_ItemRemove : MonoBehaviour, FlagController.IFlagAction {
        public ItemRemoveDataSet[] itemNameAry;

        [SerializeField]
        protected FlagActionEvent m_Actions = new FlagActionEvent();

        protected void actionProc () {
			if (UIInventoryController.removeItems(this.itemNameAry)) {
				this.m_Actions.Invoke(FlagControllerActionType.match);
			}
        }

        public void doAction (FlagControllerActionType actionsType) {
            this.actionProc ();
        }
    }

    [Serializable]
    public class ItemRemoveDataSet : ItemIDSet {
        public bool isMultiple;
    }
}
