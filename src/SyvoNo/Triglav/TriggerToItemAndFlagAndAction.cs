/*
 * When a Player-tagged collider enters this 2D trigger, or a flag event calls doAction, it first
 * checks UIInventoryController.andCheckItems for the listed items. It then removes them unless
 * isNotRemove is set, sets the permanent and work flag patterns, and runs the action list. With
 * isForceSave it also saves character data and shows a toast. ItemIDSet is a separate serializable
 * holder for one item name.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SyvoNo.Triglav {
    public class TriggerToItemAndFlagAndAction : FlagSetBase {

		public bool isNotRemove;

        public ItemRemoveDataSet[] itemNameAry;
        
        public FlagController_FlagDataSet[] flagsPattern;

        public FlagController_FlagDataSet[] workFlagsPattern;

        public bool isForceSave;

        [SerializeField]
        protected FlagActionEvent m_Actions = new FlagActionEvent();
		
		/// <summary>
		/// Gates only the trigger path; doAction runs the check regardless of this value.
		/// </summary>
		public bool isMatching = true;

		public void flagMatching() {
			isMatching = true;
		}

		public void flagUnmatching() {
			isMatching = false;
		}

		protected void actionProc() {
            if ( UIInventoryController.andCheckItems(itemNameAry) ) {
                // With isNotRemove set, removeItems is never called. Otherwise a false result from
                // removeItems skips the flags, actions and save.
                if ( isNotRemove || UIInventoryController.removeItems(itemNameAry) ) {
                    FlagController.SetFlags(FlagController.flags, flagsPattern);
                    FlagController.SetFlags(FlagController.flags_work, workFlagsPattern);
                    m_Actions.Invoke(FlagControllerActionType.match);

                    // The save runs after the flags are set and the actions invoked, and is
                    // skipped when there is no player instance.
                    if (isForceSave && PlayerController.instance != null) {
                        CharacterSaveData saveData = PlayerController.instance.getUpdatedSaveData();
                        Gatekeeper.saveCharacterData(saveData);
                        UISavedToastController.doToast();
                    }
                }

            }
		}

        public void doAction(FlagControllerActionType actionsType) {
            actionProc();
        }
		
		protected void OnTriggerEnter2D( Collider2D col ) {
			if(isMatching && FlagController.CompareTags(col, "Player") ) {
                actionProc();
            }
		}
	}

    [System.Serializable]
    public class ItemIDSet {
        public string itemName;
    }
}
