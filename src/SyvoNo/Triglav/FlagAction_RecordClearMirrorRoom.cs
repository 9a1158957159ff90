/*
 * Calls CharacterRecordData.doIncClearMirrorRoom from doRecord, whose action type argument is
 * ignored.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordClearMirrorRoom : MonoBehaviour {
		
		public void doRecord(FlagControllerActionType actionsType) {
            CharacterRecordData.doIncClearMirrorRoom();
        }
	}
}
