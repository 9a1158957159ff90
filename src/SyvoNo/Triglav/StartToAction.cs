/*
 * Invokes its action list once with the match type in Start, then destroys this component, leaving
 * its GameObject in place.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SyvoNo.Triglav {
    public class StartToAction : MonoBehaviour {
        
        
        [SerializeField]
        private FlagActionEvent m_actions = new FlagActionEvent();


        protected void Start() {
            m_actions.Invoke(FlagControllerActionType.match);
            Destroy(this);
        }

    }
}
