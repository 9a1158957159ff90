/*
 * Calls CharacterRecordData.doIncScarabKill from doRecord, a handler that takes no arguments.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordScarabKilling : MonoBehaviour {
		
		public void doRecord() {
            CharacterRecordData.doIncScarabKill();
        }
	}
}
