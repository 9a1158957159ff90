/*
 * Calls CharacterRecordData.doIncLastBossKill from doRecord, a handler that takes no arguments.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordLastBossKilling : MonoBehaviour {
		
		public void doRecord() {
            CharacterRecordData.doIncLastBossKill();
        }
	}
}
