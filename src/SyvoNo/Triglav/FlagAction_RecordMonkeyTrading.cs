/*
 * Calls CharacterRecordData.doIncMonkeyTrading from doRecord, whose action type argument is
 * ignored.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordMonkeyTrading : MonoBehaviour {
		
		public void doRecord(FlagControllerActionType actionsType) {
            CharacterRecordData.doIncMonkeyTrading();
        }
	}
}
