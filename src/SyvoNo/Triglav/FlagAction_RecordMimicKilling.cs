/*
 * Calls CharacterRecordData.doIncMimicKill from doRecord, a handler that takes no arguments.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordMimicKilling : MonoBehaviour {
		
		public void doRecord() {
            CharacterRecordData.doIncMimicKill();
        }
	}
}
