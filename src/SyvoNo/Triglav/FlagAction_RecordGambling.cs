/*
 * Calls CharacterRecordData.doIncGambling from doRecord, whose action type argument is ignored.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordGambling : MonoBehaviour {
		
		public void doRecord(FlagControllerActionType actionsType) {
            CharacterRecordData.doIncGambling();
        }
	}
}
