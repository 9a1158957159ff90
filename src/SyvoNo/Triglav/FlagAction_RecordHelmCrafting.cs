/*
 * Calls CharacterRecordData.doIncCraftHelm from doRecord, whose action type argument is ignored.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordHelmCrafting : MonoBehaviour {
		
		public void doRecord(FlagControllerActionType actionsType) {
            CharacterRecordData.doIncCraftHelm();
        }
	}
}
