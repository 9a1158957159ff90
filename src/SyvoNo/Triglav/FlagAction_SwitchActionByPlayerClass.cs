/*
 * Runs one of three flag action lists depending on the player's class, read from
 * PlayerController.instance at call time. The chosen list is invoked with the match action type.
 * doSwitchAction is the entry point and ignores its own action type. A class other than the three
 * handled runs nothing.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SyvoNo.Triglav {
    public class FlagAction_SwitchActionByPlayerClass : FlagSetBase {    // プレイヤの職業ごとのアクションを実行する。

        [SerializeField]
        private FlagActionEvent m_SwordActions = new FlagActionEvent();
        [SerializeField]
        private FlagActionEvent m_AxeActions = new FlagActionEvent();
        [SerializeField]
        private FlagActionEvent m_DaggerActions = new FlagActionEvent();


        protected void actionProc() {
            switch (PlayerController.instance.playerClass) {
                case Universe.PlayerClass.Sword:
                    m_SwordActions.Invoke(FlagControllerActionType.match);
                    break;
                case Universe.PlayerClass.Axe:
                    m_AxeActions.Invoke(FlagControllerActionType.match);
                    break;
                case Universe.PlayerClass.Dagger:
                    m_DaggerActions.Invoke(FlagControllerActionType.match);
                    break;
            }
        }

        public void doSwitchAction(FlagControllerActionType actionsType) {
            actionProc();
        }
    }
}
