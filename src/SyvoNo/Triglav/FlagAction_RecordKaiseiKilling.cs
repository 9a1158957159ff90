/*
 * Calls CharacterRecordData.doIncKaiseiKill from doRecord, a handler that takes no arguments.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordKaiseiKilling : MonoBehaviour {
		
		public void doRecord() {
            CharacterRecordData.doIncKaiseiKill();
        }
	}
}
