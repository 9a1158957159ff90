/*
 * Calls CharacterRecordData.doRecordOnTopOfTriglav from doRecord, whose action type argument is
 * ignored.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordOnTopOfTriglav : MonoBehaviour {
		
		public void doRecord(FlagControllerActionType actionsType) {
            CharacterRecordData.doRecordOnTopOfTriglav();
        }
	}
}
