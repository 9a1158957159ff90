/*
 * Flag action that tests the inventory against an or-list and an and-list of item conditions,
 * passed to UIInventoryController.checkItems in that order. It invokes m_Actions with the match
 * type when the check passes.
 */
using System;
using UnityEngine;

namespace SyvoNo.Triglav {
public class FlagAction_ItemToAction : MonoBehaviour {
        
		public ItemCheckDataSet[] andItemNameAry;
		public ItemCheckDataSet[] orItemNameAry;

		[SerializeField]
		protected FlagActionEvent m_Actions = new FlagActionEvent();

		protected void actionProc() {
			if (UIInventoryController.checkItems(this.orItemNameAry, this.andItemNameAry)) {
				this.m_Actions.Invoke(FlagControllerActionType.match);
			}
		}

		public void doAction( FlagControllerActionType actionsType ) {
			this.actionProc();
		}
	}

	[Serializable]
	public class ItemCheckDataSet : ItemIDSet {
		public bool isPossession;
	}

}
