/*
 * Calls CharacterRecordData.doIncClearArena from doRecord, whose action type argument is ignored.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordClearArena : MonoBehaviour {
		
		public void doRecord(FlagControllerActionType actionsType) {
            CharacterRecordData.doIncClearArena();
        }
	}
}
