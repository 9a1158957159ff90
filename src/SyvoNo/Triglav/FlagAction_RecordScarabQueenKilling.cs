/*
 * Calls CharacterRecordData.doIncScarabQueenKill from doRecord, a handler that takes no arguments.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordScarabQueenKilling : MonoBehaviour {
		
		public void doRecord() {
            CharacterRecordData.doIncScarabQueenKill();
        }
	}
}
