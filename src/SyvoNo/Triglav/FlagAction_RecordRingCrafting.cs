/*
 * Calls CharacterRecordData.doIncCraftRing from doRecord, whose action type argument is ignored.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordRingCrafting : MonoBehaviour {
		
		public void doRecord(FlagControllerActionType actionsType) {
            CharacterRecordData.doIncCraftRing();
        }
	}
}
