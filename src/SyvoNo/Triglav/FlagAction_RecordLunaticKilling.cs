/*
 * Calls CharacterRecordData.doIncLunaticKill from doRecord, a handler that takes no arguments.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordLunaticKilling : MonoBehaviour {
		
		public void doRecord() {
            CharacterRecordData.doIncLunaticKill();
        }
	}
}
