/*
 * Calls CharacterRecordData.doIncFatmanUltraKill from doRecord, a handler that takes no arguments.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordFatmanUltraKilling : MonoBehaviour {
		
		public void doRecord() {
            CharacterRecordData.doIncFatmanUltraKill();
        }
	}
}
