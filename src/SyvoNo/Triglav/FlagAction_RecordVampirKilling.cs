/*
 * Calls CharacterRecordData.doIncVampirKill from doRecord, a handler that takes no arguments.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordVampirKilling : MonoBehaviour {
		
		public void doRecord() {
            CharacterRecordData.doIncVampirKill();
        }
	}
}
