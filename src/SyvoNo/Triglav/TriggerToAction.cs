/*
 * Invokes the enter or exit action list when a 2D collider whose tags match targetTags enters or
 * leaves this trigger. isMatching gates both lists; flagMatching and flagUnmatching switch it from
 * flag events, and it starts on.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SyvoNo.Triglav {
    public class TriggerToAction : MonoBehaviour {
		
		[SerializeField]
		public string[] targetTags;

        [SerializeField]
		private FlagActionEvent m_enterActions = new FlagActionEvent();

		[SerializeField]
        private FlagActionEvent m_exitActions = new FlagActionEvent();

        public bool isMatching = true;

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
			}
		}
		
		/// <summary>
		/// An exit while isMatching is off runs no exit actions, even if the enter actions ran
		/// earlier.
		/// </summary>
		protected void OnTriggerExit2D( Collider2D col ) {
            if (isMatching && FlagController.CompareTags(col, targetTags)) {
				m_exitActions.Invoke(FlagControllerActionType.exit);
			}
		}
	}
}
