/*
 * Calls CharacterRecordData.doRecordNomiss from doRecord, a handler that takes no arguments.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class FlagAction_RecordCheckNomiss : MonoBehaviour {
		
		public void doRecord() {
            CharacterRecordData.doRecordNomiss();
        }
	}
}
