/*
 * Invokes its action list with the configured actionsType when FlagChecker's match message
 * arrives. If initialized is not yet set, it calls Start first. Start skips base.Start once
 * initialized is set.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SyvoNo.Triglav {
    public class FlagCheckToAction : FlagChecker {
        
        public FlagControllerActionType actionsType;

        [SerializeField]
        private FlagActionEvent m_actions = new FlagActionEvent();

        protected void Start() {
            if( initialized ) {
                return;
            }
            base.Start();
        }

        protected override void sendFlagMatchingMessage() {
            if (!initialized) {
                Start();
            }
            m_actions.Invoke(actionsType);
        }
    }
}
