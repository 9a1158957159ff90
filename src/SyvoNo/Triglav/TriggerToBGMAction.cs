/*
 * Runs both action lists on each matching 2D trigger event while isMatching is on. On enter it
 * runs the enter list, then the exit list; on exit it runs the exit list, then the enter list.
 * Every call passes the exit type except the enter list on entry.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SyvoNo.Triglav {
    public class TriggerToBGMAction : MonoBehaviour {
		
		public string[] targetTags;

		[SerializeField]
		private FlagActionEvent m_enterActions = new FlagActionEvent();
		[SerializeField]
		private FlagActionEvent m_exitActions = new FlagActionEvent();

		/// <summary>
		/// Protected here, unlike in TriggerToAction, so only flagMatching and flagUnmatching
		/// change it from outside.
		/// </summary>
		protected bool isMatching = true;

		public void flagMatching() {
			isMatching = true;
		}

		public void flagUnmatching() {
			isMatching = false;
		}

		protected void Start() {
		}


		protected void OnTriggerEnter2D( Collider2D col ) {
			if(isMatching && FlagController.CompareTags(col, targetTags) ) {
				m_enterActions.Invoke(FlagControllerActionType.enter);
				m_exitActions.Invoke(FlagControllerActionType.exit);
			}
		}
		
		protected void OnTriggerExit2D( Collider2D col ) {
			if (isMatching && FlagController.CompareTags(col, targetTags)) {
				m_exitActions.Invoke(FlagControllerActionType.exit);
				m_enterActions.Invoke(FlagControllerActionType.exit);
			}
		}
	}
}
