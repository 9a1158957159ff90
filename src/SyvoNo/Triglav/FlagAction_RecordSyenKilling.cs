/*
 * Calls CharacterRecordData.doIncSyenKill from doRecord, a handler that takes no arguments.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordSyenKilling : MonoBehaviour {
		
		public void doRecord() {
            CharacterRecordData.doIncSyenKill();
        }
	}
}
